/*
 * Decides whether a certificate may be offered for signing. On rejection it returns false with a
 * message that starts with the certificate subject and names the first check that failed. The
 * checks run in order: private key, validity period against the local clock, enhanced key usage,
 * an organization of exactly "ICP-Brasil" in the subject, and a CN document of 11 or 14
 * characters. Andamento collects the messages for rejected store certificates and shows them
 * together.
 */
using System;
using System.Security.Cryptography.X509Certificates;

namespace OBDAVIO.EllaLin.AssinadorDesktop
{
    public static class AssinaturaHelper
    {
        public static bool CertificadoValido(X509Certificate2 item, out string mensagem)
        {
            mensagem = "";

            if (!item.HasPrivateKey)
            {
                mensagem = item.Subject + ": Certificado sem chave privada";
                return false;
            }

            if (item.NotAfter < DateTime.Now)
            {
                mensagem = item.Subject + ": Certificado vencido. (" + item.NotAfter.ToShortDateString() + ")";
                return false;
            }

            if (item.NotBefore > DateTime.Now)
            {
                mensagem = item.Subject + ": Certificado ainda não válido a ser utilizado. (" + item.NotBefore.ToShortDateString() + ")";
                return false;
            }

            // A certificate whose enhanced key usage extension lists the usage checked here is
            // rejected with the server-use message. A certificate without that extension passes
            // this step.
            foreach (System.Security.Cryptography.X509Certificates.X509Extension ext in item.Extensions)
            {
                if (ext.Oid.Value == "2.5.29.37")
                {
                    foreach (System.Security.Cryptography.Oid oid in ((X509EnhancedKeyUsageExtension)ext).EnhancedKeyUsages)
                    {
                        if (oid.Value == "1.3.6.1.5.5.7.3.1")
                        {
                            mensagem = item.Subject + ": Certificado para uso em servidores.";
                            return false;
                        }
                    }
                }
            }

            var Organizacao = "";
            var CpfCNPJ = "";
            // A plain comma split does not handle quoted or escaped commas inside values. A part
            // without "=" makes tempSub[1] throw.
            foreach (var sub in item.Subject.Split(','))
            {
                // For "CN=NOME:12345678901, O=ICP-Brasil, C=BR", CN gives "NOME:12345678901" and O
                // gives "ICP-Brasil". The loop stops once both are non-empty.
                var tempSub = sub.Split('=');
                if (tempSub[0].Trim() == "O")
                {
                    Organizacao = tempSub[1].Trim();
                }
                if (tempSub[0].Trim() == "CN")
                {
                    CpfCNPJ = tempSub[1].Trim();
                }
                if (!string.IsNullOrEmpty(Organizacao) && !string.IsNullOrEmpty(CpfCNPJ)) break;
            }

            if (Organizacao != "ICP-Brasil")
            {
                mensagem = item.Subject + ": Certificado não é um certificado ICP-Brasil.";
                return false;
            }

            try
            {
                // The document is the text after the first colon of CN. "NOME:12345678901" gives
                // 11 characters, which passes. A CN with no colon makes the index throw, the empty
                // catch swallows it, and the certificate is accepted.
                var doc = CpfCNPJ.Split(':')[1].Trim();
                if (doc.Length != 11 && doc.Length != 14)
                {
                    mensagem = item.Subject + ": O documento associado ao certificado não é um CPF ou um CNPJ válido (" + doc + ").";
                    return false;
                }
            }
            catch 
            {

            }
            


            return true;
        }
    }
}
