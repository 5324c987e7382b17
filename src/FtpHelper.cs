/*
 * Talks to an FTP folder through FtpWebRequest and WebClient. It lists the folder's XML file
 * names, downloads one file to a local path and uploads a local file back under a given name.
 * Every call logs in with the same user and password.
 */
using System;
using System.IO;
using System.Linq;
using System.Net;

namespace OBDAVIO.EllaLin.AssinadorDesktop
{
    public static class FtpHelper
    {
        public static string[] BuscarArquivos(string host, string usuario, string senha)
        {
            var request = (FtpWebRequest)WebRequest.Create(host);
            // NLST returns one name per line. Splitting on both CR and LF and dropping empty
            // entries handles CRLF and LF endings alike.
            request.Method = WebRequestMethods.Ftp.ListDirectory;
            request.Credentials = new NetworkCredential(usuario, senha);

            using (var response = request.GetResponse())
            using (var reader = new StreamReader(response.GetResponseStream()))
            {
                // Only the XML files of the folder are signed, as in the local folder.
                return reader.ReadToEnd()
                    .Split(new[] { '\r', '\n' }, StringSplitOptions.RemoveEmptyEntries)
                    .Where(arquivo => arquivo.EndsWith(".xml", StringComparison.OrdinalIgnoreCase))
                    .ToArray();
            }
        }

        public static void BaixarArquivo(string arquivo, string caminho, string host, string usuario, string senha)
        {
            using (var client = new WebClient { Credentials = new NetworkCredential(usuario, senha) })
            {
                client.DownloadFile(host + arquivo, caminho);
            }
        }

        public static void UploadArquivo(string arquivo, string caminho, string host, string usuario, string senha)
        {
            using (var client = new WebClient { Credentials = new NetworkCredential(usuario, senha) })
            {
                client.UploadFile(host + arquivo, caminho);
            }
        }
    }
}
