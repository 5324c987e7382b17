// Stand-in for Windows' certificate picker (X509Certificate2UI.SelectFromCollection throws NotImplementedException under Mono); compiled in only off Windows.
using System.Windows.Forms;

namespace System.Security.Cryptography.X509Certificates
{
    internal static class X509Certificate2UI
    {
        /// <summary>
        /// selectionFlag is ignored here, so at most one certificate comes back; Windows' dialog
        /// allows several under MultiSelection.
        /// </summary>
        public static X509Certificate2Collection SelectFromCollection(X509Certificate2Collection certificates, string title, string message, X509SelectionFlag selectionFlag)
        {
            var selecionados = new X509Certificate2Collection();
            using (var janela = new Form { Text = title, Width = 480, Height = 300, StartPosition = FormStartPosition.CenterScreen })
            {
                var lista = new ListBox { Dock = DockStyle.Fill };
                foreach (var certificado in certificates)
                {
                    lista.Items.Add(certificado.Subject);
                }
                janela.Controls.Add(lista);
                janela.Controls.Add(new Label { Text = message, Dock = DockStyle.Top });
                janela.Controls.Add(new Button { Text = "OK", DialogResult = DialogResult.OK, Dock = DockStyle.Bottom });

                if (janela.ShowDialog() == DialogResult.OK && lista.SelectedIndex >= 0)
                {
                    selecionados.Add(certificates[lista.SelectedIndex]);
                }
            }
            return selecionados;
        }
    }
}
