/*
 * Builds the Andamento window from the app settings, starts signing once it is first shown, and
 * runs it as the main form until it closes.
 */
using System;
using System.Configuration;
using System.Windows.Forms;

namespace OBDAVIO.EllaLin.AssinadorDesktop
{
    static class Program
    {
        [STAThread]
        static void Main()
        {
            Application.EnableVisualStyles();
            Application.SetCompatibleTextRenderingDefault(false);

            var config = ConfigurationManager.AppSettings;
            // bool.Parse throws on a missing or non-boolean value, so the first three settings
            // must hold True or False.
            var andamento = new Andamento(bool.Parse(config["CertificadoLocal"]), bool.Parse(config["CaminhoDeRede"]), bool.Parse(config["SobrescreverAssinatura"]), config["CertificadoDigitalPath"], config["CertificadoDigitalSenha"], config["CaminhoArquivos"], config["FtpHost"], config["FtpPorta"], config["FtpUsuario"], config["FtpSenha"]);
            andamento.Shown += (sender, e) => andamento.IniciarAssinatura();
            Application.Run(andamento);
        }
    }
}
