/*
 * Tests signing with a certificate chosen from the current user's store, and the rules of
 * AssinaturaHelper.CertificadoValido. CriarLoja builds a private Mono store with certmgr under a
 * temporary XDG_CONFIG_HOME, once per process through the static Configuracao field. NaLoja runs
 * the window with CertificadoLocal true, so a picker dialog opens and Execucao's seletor answers
 * it.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Security.Cryptography.X509Certificates;
using System.Windows.Forms;
using OBDAVIO.EllaLin.AssinadorDesktop;
using Xunit;

namespace AssinadorDesktop.Tests
{
    public partial class Assinatura
    {
        // The current user's store under Mono: one valid certificate and an expired one, both with their keys.
        static string CriarLoja()
        {
            var pasta = Directory.CreateDirectory(Path.Combine(Path.GetTempPath(), Guid.NewGuid().ToString())).FullName;
            // The variable is set before certmgr starts, so each certmgr process inherits it and
            // writes under pasta/.mono/certs.
            Environment.SetEnvironmentVariable("XDG_CONFIG_HOME", pasta);
            foreach (var certificado in new[] { "valido.pfx", "vencido.pfx" })
            {
                // For each file, "-add -c" adds the certificate and "-importKey" imports its
                // private key, both using password teste.
                foreach (var acao in new[] { "-add -c", "-importKey" })
                {
                    // WaitForExit makes each import finish before the next one starts.
                    Process.Start(new ProcessStartInfo("certmgr", $"{acao} -p teste My {Path.Combine(Certificados, certificado)}") { UseShellExecute = false }).WaitForExit();
                }
            }
            // certmgr knows only "My"; the code opens "MY".
            Process.Start("ln", $"-s My {pasta}/.mono/certs/MY").WaitForExit();
            return pasta;
        }

        /// <summary>
        /// CertificadoLocal true takes the certificate from the store, so the path and password
        /// stay empty.
        /// </summary>
        Andamento NaLoja() => new Andamento(true, true, false, "", "", Pasta, "", "", "", "");

        [Fact]
        public void AssinaComOCertificadoEscolhidoNaLoja()
        {
            var oferecidos = new List<string>();
            // The seletor records the subjects listed in the picker, selects the first one and
            // presses OK.
            var execucao = new Execucao(NaLoja(), seletor: escolha =>
            {
                var lista = escolha.Controls.OfType<ListBox>().Single();
                oferecidos.AddRange(lista.Items.Cast<string>());
                lista.SelectedIndex = 0;
                escolha.Controls.OfType<Button>().Single().PerformClick();
            });

            // Only the valid certificate is offered; the expired one is left out of the picker.
            Assert.Equal(new[] { Valido.Subject }, oferecidos);
            Assert.Equal(2, execucao.Mensagens.Count);
            // The expired certificate is still reported, in the first message, before the final
            // one.
            Assert.StartsWith("CN=VENCIDO:12345678901, O=ICP-Brasil: Certificado vencido.", execucao.Mensagens[0]);
            Assert.Equal("Processamento finalizado.", execucao.Mensagens[1]);
            Verifica(Path.Combine(Pasta, "a.xml"), Valido);
            Verifica(Path.Combine(Pasta, "b.xml"), Valido);
        }

        [Fact]
        public void SemEscolhaNaLojaNadaEAssinado()
        {
            var original = File.ReadAllText(Path.Combine(Pasta, "a.xml"));
            // Closing the picker without OK yields an empty selection.
            var execucao = new Execucao(NaLoja(), seletor: escolha => escolha.Close());

            // Last is used because earlier messages, such as the expired certificate's, come
            // first.
            Assert.StartsWith("Nenhum certificado foi selecionado.", execucao.Mensagens.Last());
            // A null AoTerminar means btnFechar never showed, yet the window still has to close in
            // time.
            Assert.Null(execucao.AoTerminar);
            Assert.Equal(original, File.ReadAllText(Path.Combine(Pasta, "a.xml")));
        }

        [Theory]
        [InlineData("sem-chave.cer", "Certificado sem chave privada")]
        [InlineData("vencido.pfx", "Certificado vencido.")]
        [InlineData("futuro.pfx", "Certificado ainda não válido a ser utilizado.")]
        [InlineData("servidor.pfx", "Certificado para uso em servidores.")]
        [InlineData("outra-org.pfx", "Certificado não é um certificado ICP-Brasil.")]
        [InlineData("documento.pfx", "O documento associado ao certificado não é um CPF ou um CNPJ válido (123).")]
        [InlineData("valido.pfx", "")]
        public void RegrasDoCertificado(string arquivo, string mensagem)
        {
            var certificado = new X509Certificate2(Path.Combine(Certificados, arquivo), "teste");

            // The result is true only for valido.pfx, with an empty text. Otherwise the text
            // starts with the subject, ": " and the reason, for example "(123)" for documento.pfx.
            Assert.Equal(mensagem == "", AssinaturaHelper.CertificadoValido(certificado, out var texto));
            if (mensagem == "") Assert.Equal("", texto);
            else Assert.StartsWith(certificado.Subject + ": " + mensagem, texto);
        }
    }
}
