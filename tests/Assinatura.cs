/*
 * Runs the Andamento window end to end against a temporary folder of two XML files and checks the
 * signed results. Execucao drives a run with a WinForms timer. The timer closes message boxes and
 * records their text, hands other dialogs to a selector, and clicks a button once btnFechar
 * appears. Control snapshots are taken at that moment and on close. Each test instance gets a
 * fresh folder from the constructor, which Dispose deletes, and tests are not run in parallel.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Security.Cryptography.X509Certificates;
using System.Security.Cryptography.Xml;
using System.Windows.Forms;
using System.Xml;
using OBDAVIO.EllaLin.AssinadorDesktop;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace AssinadorDesktop.Tests
{
    // Runs the window as Program.Main does, answering each dialog that opens.
    class Execucao
    {
        /// <summary>
        /// Mensagens holds message box texts in the order they were closed. AoTerminar is the
        /// Estado snapshot taken when btnFechar first shows, and stays null if it never does.
        /// AoFechar is the snapshot taken on close.
        /// </summary>
        public List<string> Mensagens = new List<string>();
        public string AoTerminar, AoFechar;

        public Execucao(Andamento andamento, string botao = "btnFechar", Action<Form> seletor = null)
        {
            // The timer ticks every 100 ms, so 300 ticks make the half-minute limit below.
            var timer = new Timer { Interval = 100 };
            var tiques = 0;
            // vistas keeps forms already handled, so a dialog the selector leaves open is not
            // answered again on later ticks.
            var vistas = new HashSet<Form>();
            timer.Tick += (s, e) =>
            {
                // A window that does not close within half a minute fails the test instead of hanging it.
                if (++tiques == 300) andamento.Dispose();
                // ToList takes a copy, because closing a form changes Application.OpenForms during
                // the loop.
                foreach (var form in Application.OpenForms.Cast<Form>().Where(f => f != andamento && vistas.Add(f)).ToList())
                {
                    // A form with a private msgbox_text field counts as a message box. Any other
                    // form goes to seletor, and with no seletor it is left open.
                    var texto = form.GetType().GetField("msgbox_text", BindingFlags.NonPublic | BindingFlags.Instance);
                    if (texto == null) { seletor?.Invoke(form); continue; }
                    Mensagens.Add((string)texto.GetValue(form));
                    form.Close();
                }
                // The null check makes this run once, so the state is recorded and the button is
                // clicked a single time.
                if (AoTerminar == null && andamento.Controls["btnFechar"].Visible)
                {
                    AoTerminar = Estado(andamento);
                    ((Button)andamento.Controls[botao]).PerformClick();
                }
            };
            // This runs after the button handler, so it shows the state the button left behind.
            andamento.FormClosed += (s, e) => AoFechar = Estado(andamento);
            andamento.Shown += (s, e) => andamento.IniciarAssinatura();
            timer.Start();
            // The finally block stops the timer from firing into the next test and disposes the
            // window even if Run throws.
            try
            {
                Application.Run(andamento);
            }
            finally
            {
                timer.Dispose();
                andamento.Dispose();
            }
            // Reaching tick 300 means the timer disposed the window itself.
            Assert.True(tiques < 300, "A janela não se fechou.");
        }

        /// <summary>
        /// The format is certificate box|listing box|file count|progress value/maximum, for example
        /// "True|True|2|2/2" after two files are signed.
        /// </summary>
        static string Estado(Andamento andamento)
        {
            var barra = (ProgressBar)andamento.Controls["pbrProgresso"];
            return string.Join("|", ((CheckBox)andamento.Controls["cbxCertificadoDigital"]).Checked,
                ((CheckBox)andamento.Controls["cbxListagemArquivos"]).Checked,
                andamento.Controls["txtQuantidadeArquivos"].Text, barra.Value + "/" + barra.Maximum);
        }
    }

    public partial class Assinatura : IDisposable
    {
        public static string Certificados = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "Certificados");
        // Mono reads the user's store folder once per process, so it is set before any certificate is loaded.
        static readonly string Configuracao = CriarLoja();
        /// <summary>
        /// Static initializers run in declaration order, so Configuracao above has already pointed
        /// the store at its folder.
        /// </summary>
        public static X509Certificate2 Valido = new X509Certificate2(Path.Combine(Certificados, "valido.pfx"), "teste");
        public readonly string Pasta = Directory.CreateDirectory(Path.Combine(Path.GetTempPath(), Guid.NewGuid().ToString())).FullName;

        public Assinatura()
        {
            // One input has an XML declaration; the other has none but has indentation, which
            // Verifica keeps.
            File.WriteAllText(Path.Combine(Pasta, "a.xml"), "<?xml version=\"1.0\" encoding=\"utf-8\"?>\n<Certidao><Numero>1</Numero></Certidao>");
            File.WriteAllText(Path.Combine(Pasta, "b.xml"), "<Certidao>\n  <Nome>Maria</Nome>\n</Certidao>");
        }

        public void Dispose() => Directory.Delete(Pasta, true);

        /// <summary>
        /// The arguments follow the order Program.Main reads the settings: CertificadoLocal false,
        /// CaminhoDeRede true, the chosen .pfx with password teste, Pasta as CaminhoArquivos, and
        /// empty FTP settings.
        /// </summary>
        Andamento NaPasta(string certificado = "valido.pfx", bool sobrescrever = false) =>
            new Andamento(false, true, sobrescrever, Path.Combine(Certificados, certificado), "teste", Pasta, "", "", "", "");

        // AssinaXML signs the document before it appends the wrapper, so the signature covers
        // the document without it.
        internal static void Verifica(string arquivo, X509Certificate2 cert)
        {
            // PreserveWhitespace keeps the text exactly as signed; normalized whitespace would
            // change the digest.
            var doc = new XmlDocument { PreserveWhitespace = true };
            doc.LoadXml(File.ReadAllText(arquivo));
            var envelopes = doc.GetElementsByTagName("AssinaturaCertidaoEletronica");
            // There must be exactly one wrapper, directly under the root element.
            Assert.Equal(1, envelopes.Count);
            var envelope = envelopes[0];
            Assert.Same(doc.DocumentElement, envelope.ParentNode);
            envelope.ParentNode.RemoveChild(envelope);
            var assinatura = new SignedXml(doc);
            // The wrapper's first child is taken as the Signature element.
            assinatura.LoadXml((XmlElement)envelope.FirstChild);
            Assert.Equal("http://www.w3.org/2001/04/xmldsig-more#rsa-sha256", assinatura.SignatureMethod);
            // KeyInfo must carry exactly one X509Data clause holding exactly the expected
            // certificate.
            Assert.Equal(cert.Thumbprint, ((KeyInfoX509Data)assinatura.KeyInfo.Cast<KeyInfoClause>().Single()).Certificates.Cast<X509Certificate2>().Single().Thumbprint);
            // With true, only the signature is checked, not the certificate chain.
            Assert.True(assinatura.CheckSignature(cert, true));
        }

        [Fact]
        public void AssinaOsXmlDaPasta()
        {
            // c.txt checks that files without the .xml extension are left untouched.
            File.WriteAllText(Path.Combine(Pasta, "c.txt"), "texto");
            var execucao = new Execucao(NaPasta());

            Verifica(Path.Combine(Pasta, "a.xml"), Valido);
            Verifica(Path.Combine(Pasta, "b.xml"), Valido);
            Assert.Equal("texto", File.ReadAllText(Path.Combine(Pasta, "c.txt")));
            Assert.Equal(new[] { "Processamento finalizado." }, execucao.Mensagens);
            // Both boxes are ticked, 2 files were found, and progress is 2 of 2.
            Assert.Equal("True|True|2|2/2", execucao.AoTerminar);
        }

        [Theory]
        [InlineData("btnFechar")]
        [InlineData("btnCancelar")]
        public void BotaoLimpaEFechaAJanela(string botao)
        {
            var execucao = new Execucao(NaPasta(), botao);

            // Either button clears both boxes and the count and resets progress to 0, while the
            // maximum stays 2.
            Assert.Equal("False|False||0/2", execucao.AoFechar);
        }

        [Fact]
        public void AssinaturaExistenteSoESubstituidaQuandoPedido()
        {
            var arquivo = Path.Combine(Pasta, "a.xml");
            new Execucao(NaPasta());
            var assinado = File.ReadAllBytes(arquivo);

            // Without overwrite, an already signed file stays byte for byte the same even under
            // another certificate.
            new Execucao(NaPasta("outro.pfx"));
            Assert.Equal(assinado, File.ReadAllBytes(arquivo));

            new Execucao(NaPasta("outro.pfx", true));
            // With overwrite, the file verifies against outro.pfx. Verifica also demands a single
            // wrapper, so the old signature was replaced, not kept alongside.
            Verifica(arquivo, new X509Certificate2(Path.Combine(Certificados, "outro.pfx"), "teste"));
        }
    }
}
