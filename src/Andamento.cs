/*
 * Signs XML files with an X509 certificate, taking them from a local folder or an FTP server,
 * while this dialog shows the progress. The constructor only stores the settings;
 * IniciarAssinatura must then be called to pick the certificate through ObterCertificado, branch
 * to the folder or FTP loop, and pass each file to AssinaXML. AssinaXML returns either the signed
 * text or the marker "IGNORAR", and both loops check for it before writing anything back. The
 * checkboxes, count box and progress bar are updated as each stage is reached, and LimparForm
 * resets them before the dialog closes.
 */
using System;
using System.IO;
using System.Security.Cryptography;
using System.Security.Cryptography.X509Certificates;
using System.Security.Cryptography.Xml;
using System.Text;
using System.Windows.Forms;
using System.Xml;

namespace OBDAVIO.EllaLin.AssinadorDesktop
{
    public partial class Andamento : Form
    {
        public bool CertificadoLocal { get; set; }
        public bool CaminhoDeRede { get; set; }
        public bool SobrescreverAssinatura { get; set; }
        public string CertificadoDigitalPath { get; set; }
        public string CertificadoDigitalSenha { get; set; }
        public string CaminhoArquivos { get; set; }
        public string FtpHost { get; set; }
        public string FtpUsuario { get; set; }
        public string FtpSenha { get; set; }


        public Andamento(bool _certificadoLocal, bool _caminhoRede, bool _sobrescreveAssinatura, string _certificadoPath, string _certificadoSenha, string _caminhoArquivos, string _ftpHost, string _ftpPorta, string _ftpUsuario, string _ftpSenha)
        {
            CertificadoLocal = _certificadoLocal;
            CaminhoDeRede = _caminhoRede;
            SobrescreverAssinatura = _sobrescreveAssinatura;
            CertificadoDigitalPath = _certificadoPath;
            CertificadoDigitalSenha = _certificadoSenha;
            CaminhoArquivos = _caminhoArquivos;
            if (!string.IsNullOrEmpty(_ftpHost))
            {
                FtpHost = _ftpHost.Substring(0, _ftpHost.Length - 1) + ":" + _ftpPorta + "/";
                FtpUsuario = _ftpUsuario;
                FtpSenha = _ftpSenha;
            }
            
            InitializeComponent();
        }

        /// <summary>
        /// Runs the whole job synchronously. If no certificate is chosen, the form is reset and
        /// closed before any file is touched. Otherwise the Close button appears only after every
        /// file has been handled.
        /// </summary>
        public void IniciarAssinatura()
        {
            var cert = ObterCertificado();
            if (Equals(cert, null))
            {
                LimparForm();
                MessageBox.Show("Nenhum certificado foi selecionado. Realize novamente a operação e selecione um certificado válido.", "Assinador da OBDAVIO para XML - Procedimento cancelado pelo usuário", MessageBoxButtons.OK, MessageBoxIcon.Information, MessageBoxDefaultButton.Button1, (MessageBoxOptions)0x40000);
                this.Close();
                return;
            }
            cbxCertificadoDigital.Checked = true;
            ProcessarListaArquivos(cert);
            MessageBox.Show("Processamento finalizado.", "Sucesso");
            btnFechar.Visible = true;
        }

        /// <summary>
        /// Returns every indicator to its initial state. It is called on both close buttons and
        /// when no certificate is chosen.
        /// </summary>
        private void LimparForm()
        {
            cbxCertificadoDigital.Checked = false;
            cbxListagemArquivos.Checked = false;
            txtQuantidadeArquivos.Text = "";
            pbrProgresso.Value = 0;
        }

        private void ProcessarListaArquivos(X509Certificate2 cert)
        {
            
            // When CaminhoDeRede is true, the files come from the folder in CaminhoArquivos; when
            // it is false, they come from the FTP server.
            if (CaminhoDeRede)
            {
                ProcessarXmlsLocais(cert);
            }
            else
            {
                ProcessarArquivosFTP(cert);
            }


            
        }

        /// <summary>
        /// The FTP fields must have been set by the constructor from a non-empty host.
        /// </summary>
        private void ProcessarArquivosFTP(X509Certificate2 cert)
        {
            var arquivos = FtpHelper.BuscarArquivos(FtpHost, FtpUsuario, FtpSenha);
            cbxListagemArquivos.Checked = true;
            txtQuantidadeArquivos.Text = arquivos.Length.ToString();
            pbrProgresso.Minimum = 0;
            pbrProgresso.Maximum = arquivos.Length;
            foreach (var file in arquivos)
            {
                // Each remote file goes to a new GUID-named file in the current working directory,
                // so downloads never overwrite one another.
                var path = Directory.GetCurrentDirectory() + "/" + Guid.NewGuid().ToString() + ".xml";
                FtpHelper.BaixarArquivo(file, path, FtpHost, FtpUsuario, FtpSenha);
                var result = AssinaXML(path, cert);
                if (result != "IGNORAR")
                {
                    // The signed text replaces the downloaded copy, which is then uploaded under
                    // the remote file's own name and deleted locally.
                    File.WriteAllText(path, result, Encoding.UTF8);
                    FtpHelper.UploadArquivo(file, path, FtpHost, FtpUsuario, FtpSenha);
                    File.Delete(path);
                }
                // The bar rises once per file, whether the file was signed or skipped, so it ends
                // at Maximum, the file count. With no files it stays at 0.
                pbrProgresso.Value++;
            }
        }

        private void ProcessarXmlsLocais(X509Certificate2 cert)
        {
            // Only the top level of the folder is searched, and each file is overwritten in place
            // with its signed text.
            var arquivos = Directory.GetFiles(CaminhoArquivos, "*.xml");
            cbxListagemArquivos.Checked = true;
            txtQuantidadeArquivos.Text = arquivos.Length.ToString();
            pbrProgresso.Minimum = 0;
            pbrProgresso.Maximum = arquivos.Length;
            foreach (var file in arquivos)
            {
                var result = AssinaXML(file, cert);
                if (result != "IGNORAR")
                {
                    File.WriteAllText(file, result, Encoding.UTF8);
                }
                pbrProgresso.Value++;
            }
        }

        private string AssinaXML(string pathXml, X509Certificate2 cert)
        {
            // Whitespace is kept so the text written back matches what was signed.
            var xmlDoc = new XmlDocument
            {
                PreserveWhitespace = true
            };
            xmlDoc.Load(pathXml);

            // A file that already holds the wrapper element is skipped unless
            // SobrescreverAssinatura is set.
            if (xmlDoc.GetElementsByTagName("AssinaturaCertidaoEletronica").Count > 0)
            {
                if (SobrescreverAssinatura)
                {
                    // Only the first wrapper is removed, and it is removed before signing, so the
                    // old signature does not enter the new digest.
                    XmlNode nd = xmlDoc.GetElementsByTagName("AssinaturaCertidaoEletronica")[0];
                    nd.ParentNode.RemoveChild(nd);
                }
                else
                {
                    return "IGNORAR";
                }
            }


            // RSA-SHA256 needs the RSA private key from the certificate. Exclusive
            // canonicalization is used for both SignedInfo and the reference.
            SignedXml signedXml = new SignedXml(xmlDoc)
            {
                SigningKey = cert.GetRSAPrivateKey(),
                SignedInfo =
                {
                    SignatureMethod = "http://www.w3.org/2001/04/xmldsig-more#rsa-sha256",
                    CanonicalizationMethod = "http://www.w3.org/2001/10/xml-exc-c14n#"
                }
            };
            // An empty URI makes the reference cover the whole document. The enveloped-signature
            // transform leaves the Signature element itself out of the digest.
            Reference reference = new Reference
            {
                Uri = string.Empty
            };
            reference.AddTransform(new XmlDsigEnvelopedSignatureTransform());
            reference.AddTransform(new XmlDsigExcC14NTransform());

            signedXml.AddReference(reference);
            signedXml.ComputeSignature();


            // KeyInfo is added after ComputeSignature. It is not part of SignedInfo, so the
            // signature value does not cover it, but GetXml still emits it.
            KeyInfo keyInfo = new KeyInfo();
            keyInfo.AddClause(new KeyInfoX509Data(cert));
            signedXml.KeyInfo = keyInfo;

            var xmlDigitalSignature = signedXml.GetXml();

            // The Signature element is wrapped in an element with no namespace and placed as the
            // last child of the root.
            XmlElement signatureElement = xmlDoc.CreateElement("AssinaturaCertidaoEletronica");
            signatureElement.AppendChild(xmlDigitalSignature);
            xmlDoc.DocumentElement.AppendChild(signatureElement);
            // Returns text rather than saving it; the callers write it as UTF-8.
            return xmlDoc.OuterXml;
        }

        private X509Certificate2 ObterCertificado()
        {
            if (CertificadoLocal)
            {
                // OpenExistingOnly opens the current user's personal store without creating it.
                X509Store MyStore = new X509Store("MY", StoreLocation.CurrentUser);
                MyStore.Open(OpenFlags.OpenExistingOnly);

                var certs = new X509Certificate2Collection();
                var msgErro = "";
                // Only certificates accepted by CertificadoValido reach the picker. The reasons
                // for every rejected one are joined with blank lines into a single message.
                foreach (var item in MyStore.Certificates)
                {
                    if (AssinaturaHelper.CertificadoValido(item, out string erro))
                    {
                        certs.Add(item);
                    }
                    else
                    {
                        msgErro = msgErro + erro + Environment.NewLine + Environment.NewLine;
                    }
                }
                MyStore.Close();

                if (!string.IsNullOrEmpty(msgErro))
                {
                    MessageBox.Show(msgErro, "Assinador da OBDAVIO para XML - Certificados ignorados", MessageBoxButtons.OK, MessageBoxIcon.Information, MessageBoxDefaultButton.Button1, (MessageBoxOptions)0x40000);
                }

                // The picker allows one choice. A cancel or an empty list returns null, which
                // IniciarAssinatura treats as an abort.
                var collection = X509Certificate2UI.SelectFromCollection(certs, "Certificado", "Selecione um certificado para assinar o(s) XML(s)", X509SelectionFlag.SingleSelection);
                if (collection is null || collection.Count is 0)
                {
                    return null;
                }

                return collection[0];
            }
            else
            {
                X509Certificate2Collection certificados = new X509Certificate2Collection();
                // The file certificate skips CertificadoValido. The first entry of the imported
                // collection is returned.
                certificados.Import(CertificadoDigitalPath, CertificadoDigitalSenha, X509KeyStorageFlags.PersistKeySet);
                return certificados[0];
            }
        }

        private void btnFechar_Click(object sender, EventArgs e)
        {
            LimparForm();
            this.Close();
        }

        private void btnCancelar_Click(object sender, EventArgs e)
        {
            LimparForm();
            this.Close();
        }

        /// <summary>
        /// Hands focus back to the form so the read-only count box never keeps the caret.
        /// </summary>
        private void txtQuantidadeArquivos_Enter(object sender, EventArgs e)
        {
            this.Focus();
        }
    }
}
