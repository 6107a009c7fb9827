/*
 * Main registers extra code-page encodings and then hands control to webContents.subExecute. The
 * other static helpers are not called from Main. Each one either sets CGI-style request variables
 * (REQUEST_METHOD, CONTENT_TYPE, QUERY_STRING), or prints encoding, scramble and path checks
 * through clsCommon.printf. funcParseNormalString is the only public helper; it URL-decodes text
 * as Shift_JIS.
 */
using System;
using System.Text;
using System.Web;
using System.IO;

namespace Contents
{
    class Program
    {

        static void Main(string[] args)
        {
            // Registering CodePagesEncodingProvider makes shift_jis available to
            // Encoding.GetEncoding, which funcParseNormalString and testEnc depend on. It is done
            // before anything else runs.
            Encoding.RegisterProvider(CodePagesEncodingProvider.Instance);
            webContents wc = new webContents();

            wc.subExecute();

        }
        static void subTestMultiPart()
        {

            // All request variables are set before clsEnvironments is created and
            // subParseMultiPartForm is called.
            Environment.SetEnvironmentVariable("REQUEST_METHOD", "POST");
            Environment.SetEnvironmentVariable("CONTENT_TYPE", "multipart/form-data; boundary=-----------------------------7dc3802d20906");

            string s = "func=delete&dir=C%3a%5cTemp%5c%82v%82d%82a%5c%82%a8%92m%82%e7%82%b9&title=%82%a8%92m%82%e7%82%b9&config=c%3a%5ctemp%5c%82v%82d%82a%5c__config.txt&user=admin&";
            Environment.SetEnvironmentVariable("QUERY_STRING", s);

            clsEnvironments env = new clsEnvironments();
            env.subParseMultiPartForm();

        }
        static void subTestMenu()
        {
            Environment.SetEnvironmentVariable("REQUEST_METHOD", "POST");
            string s = "func=delete&dir=C%3a%5cTemp%5c%82v%82d%82a%5c%82%a8%92m%82%e7%82%b9&title=%82%a8%92m%82%e7%82%b9&config=c%3a%5ctemp%5c%82v%82d%82a%5c__config.txt&user=admin&";
            Environment.SetEnvironmentVariable("QUERY_STRING", s);

        }

    


        static void subTest()
        {
            Environment.SetEnvironmentVariable("REQUEST_METHOD", "GET");
            // Test2 carries a value passed through funcScramble, and Test3 holds an unescaped
            // double quote.
            string s = "Test1=%41%4a%31" +
                       "&Test2=" + clsCommon.funcScramble("12345ABC") +
                       "&Test3=12345\"6";
            Environment.SetEnvironmentVariable("QUERY_STRING", s);
        }

        static void subTestScramble()
        {
            string tmp = "ＷＥＢ";
            string esc = clsCommon.funcScramble(tmp);
            string unesc = clsCommon.funcUnScramble(esc);
            // OK means funcUnScramble restored the input exactly; either way, the original and
            // scrambled forms are both printed.
            if (tmp == unesc)
            {
                clsCommon.printf(" OK [" + tmp + "]-[" + esc + "]");
            }
            else
            {

                clsCommon.printf(" NG [" + tmp + "]-[" + esc + "]");
            }

            tmp = "";

            // Builds all 95 printable ASCII characters, codes 32 (' ') through 126 ('~')
            // inclusive, so that each one goes through the scramble round trip.
            for (int i = Convert.ToInt32(' '); i <= Convert.ToInt32('~'); i++)
            {
                tmp = tmp + Convert.ToChar(i);
            }

            esc = clsCommon.funcScramble(tmp);
            unesc = clsCommon.funcUnScramble(esc);
            if (tmp == unesc)
            {
                clsCommon.printf(" OK [" + tmp + "]-[" + esc + "]");
            }
            else
            {

                clsCommon.printf(" NG [" + tmp + "]-[" + esc + "]");
            }

        }

        static void subTestString()
        {


            string strBody = "";

            strBody = "test123\\a\\b\\n\"123";
            clsCommon.printf(strBody);

            clsCommon.printf("==========================\n");
            strBody = "\r\n111\r\n2222\r\n333\r\n            ";
            clsCommon.printf(strBody);
            clsCommon.printf("===========================\n");


        }

        static void subTestFile()
        {
            string strPath = "C:\\TEMP";

            // Directory.GetFiles throws if C:\TEMP does not exist. Files are listed before
            // subdirectories.
            string[] strFoundFiles = Directory.GetFiles(strPath, "*");
            foreach (string f in strFoundFiles)
            {
                clsCommon.printf("FILE:[" + f + "]");
            }

            strFoundFiles = Directory.GetDirectories(strPath);
            foreach (string f in strFoundFiles)
            {
                clsCommon.printf("DIR:[" + f + "]");
            }

        }

        public static string funcParseNormalString(string strParameter)
        {
            Encoding enc = Encoding.GetEncoding("shift_jis");
            // Percent escapes are read as Shift_JIS bytes, so multi-byte sequences combine into
            // single characters.
            return HttpUtility.UrlDecode(strParameter, enc);
        }

        static void testEnc()
        {
            string strParameter = "最新のおしらせ2.txt";

            Encoding enc = Encoding.GetEncoding("shift_jis");
            // Runs a Shift_JIS URL round trip and then an HTML-entity round trip, printing each
            // encoded and decoded pair.
            string tmp = HttpUtility.UrlEncode(strParameter, enc);
            string tmp2 = HttpUtility.UrlDecode(tmp, enc);
            clsCommon.printf("enc:[" + tmp + "]  dec:[" + tmp2 + "]");


            tmp = System.Net.WebUtility.HtmlEncode(strParameter);
            tmp2 = System.Net.WebUtility.HtmlDecode(tmp);
            clsCommon.printf("enc:[" + tmp + "]  dec:[" + tmp2 + "]");

        }

        static void subTest2()
        {
            string tstr = "C:\\TestShare\\総務人事部\\人事関係\\テスト人事";
            string strReferencePath = "C:\\TestShare\\総務人事部";

            // Removes the reference path and the separator after it. The reference path is 18
            // characters long, so Substring(19) leaves 人事関係\テスト人事. tstr must begin with
            // strReferencePath followed by a separator.
            tstr = tstr.Substring(strReferencePath.Length + 1);
            // On Windows the split gives two parts and prints C:\TestShare\総務人事部\人事関係. Where the
            // separator is '/', there is one part and nothing is printed.
            string[] pathParts = tstr.Split(Path.DirectorySeparatorChar);
            if (pathParts.Length > 1)
            {
                string strTopPath = strReferencePath + "\\" + pathParts[0];
                clsCommon.printf(strTopPath);
            }
        }

    }
}
