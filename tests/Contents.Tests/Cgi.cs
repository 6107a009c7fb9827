using System;
using System.Diagnostics;
using System.IO;
using System.Runtime.CompilerServices;
using System.Text;
using System.Web;

namespace Contents.Tests
{
    //----------------------------------------------------------
    // Runs the built program the way the web server does: a child process a request, with the CGI
    // variables set, the body on standard input and the page read back as Shift_JIS. Each
    // instance owns a temporary site: a settings file and one MENU folder, share/.
    //----------------------------------------------------------
    class Cgi : IDisposable
    {
        public const string strMenu = "共有";
        public static Encoding encSjis;
        public readonly string strRoot = Directory.CreateTempSubdirectory("contents").FullName;
        public string strConfig => Path.Combine(strRoot, "__config.txt");
        public string strShare => Path.Combine(strRoot, "share");

        [ModuleInitializer]
        internal static void subInit()
        {
            Encoding.RegisterProvider(CodePagesEncodingProvider.Instance);
            encSjis = Encoding.GetEncoding("shift_jis");
        }

        public Cgi()
        {
            Directory.CreateDirectory(strShare);
            subSettings("TITLE|テスト", "MENU|" + strMenu + "," + strShare);
        }

        public void subSettings(params string[] strLines) => File.WriteAllLines(strConfig, strLines, encSjis);

        // Writes a Shift_JIS text file below the site's root, making its folder, and returns its path.
        public string funcWrite(string strRel, string strText)
        {
            string strPath = Path.Combine(strRoot, strRel);
            Directory.CreateDirectory(Path.GetDirectoryName(strPath));
            File.WriteAllText(strPath, strText, encSjis);
            return strPath;
        }

        // A query string as the pages build it: each value scrambled.
        public static string funcQuery(params string[] strPairs)
        {
            StringBuilder sb = new StringBuilder();
            for (int i = 0; i < strPairs.Length; i += 2)
                sb.Append(strPairs[i] + "=" + clsCommon.funcScramble(strPairs[i + 1]) + "&");
            return sb.ToString();
        }

        // A link of the folder view: func, dir, the MENU title and the settings file.
        public string funcLink(string strFunc, string strDir, params string[] strExtra)
        {
            return funcQuery("func", strFunc, "dir", strDir, "title", strMenu, "config", strConfig) + funcQuery(strExtra);
        }

        public byte[] funcRun(string strQuery, string strContentType = "", byte[] bBody = null)
        {
            ProcessStartInfo psi = new ProcessStartInfo("dotnet", "\"" + typeof(clsCommon).Assembly.Location + "\"");
            psi.RedirectStandardInput = true;
            psi.RedirectStandardOutput = true;
            psi.Environment["REQUEST_METHOD"] = bBody == null ? "GET" : "POST";
            psi.Environment["QUERY_STRING"] = strQuery;
            psi.Environment["CONTENT_TYPE"] = strContentType;
            psi.Environment["CONTENT_LENGTH"] = bBody == null ? "" : bBody.Length.ToString();
            psi.Environment["LANG"] = "ja_JP.SJIS";
            using (Process p = Process.Start(psi))
            {
                if (bBody != null) p.StandardInput.BaseStream.Write(bBody, 0, bBody.Length);
                p.StandardInput.Close();
                MemoryStream ms = new MemoryStream();
                p.StandardOutput.BaseStream.CopyTo(ms);
                p.WaitForExit();
                return ms.ToArray();
            }
        }

        public string funcGet(string strQuery) => encSjis.GetString(funcRun(strQuery));

        // A form post as a browser sends it: name=value pairs, URL-encoded in Shift_JIS.
        public string funcPost(string strQuery, params string[] strForm)
        {
            StringBuilder sb = new StringBuilder();
            for (int i = 0; i < strForm.Length; i += 2)
                sb.Append((i > 0 ? "&" : "") + strForm[i] + "=" + HttpUtility.UrlEncode(strForm[i + 1], encSjis));
            byte[] bBody = Encoding.ASCII.GetBytes(sb.ToString());
            return encSjis.GetString(funcRun(strQuery, "application/x-www-form-urlencoded", bBody));
        }

        public void Dispose() => Directory.Delete(strRoot, true);
    }
}
