/*
 * Holds the application-wide switches, page parameter names, file names and layout widths as
 * static fields, together with the helpers the pages share: log output, reversible scrambling of
 * strings for links, reading the news and password files, date formatting, icon choice by
 * extension, byte-array search and the assembly version. The scramble pair works as a round trip:
 * funcScramble turns each byte of a UTF-16 string into two characters from a 64-character table
 * and funcUnScramble reverses it, both building the table on first use. The file readers use
 * Shift_JIS and return empty or partial text instead of throwing when a file is missing or
 * unreadable.
 */
using System;
using System.IO;
using System.Text;

namespace Contents
{
    static class clsCommon
    {
        //トライアル使用フラグ
        public static int flgTrial = 0;
        public static String strTrialLimit = "2013/06/29";
        //ロギング対応
        static int flgLog = 0;
        //スクランブル対応
        public static int flgScramble = 1;
        //デバッグ出力
        public static int flgDebug = 0;
        //基本URL
        public static String glbUrl = "/scripts/Contents.exe";
        //画像フォルダ
        public static String glbImageFolder = "/images";
        //ページタイトル
        public static String glbDefaultTitle = "社内情報共有ツール";
        //背景画像
        public static String glbBackground = "bodyBack.gif";
        public static String glbTopGif = "top.gif";
        public static String glbDelGif = "btn_del.gif";
        //共通設定値
        public static String glbConfig = "config";
        public static String glbFileNews = "__news.txt";
        public static String glbFileContents = "__contents.txt";
        public static String glbFilePassAdmin = "__pass_admin.txt";
        public static String glbFilePassView = "__pass_lock.txt";
        public static String glbCharset = "Shift-JIS";
        public static String glbCopyRight = "Copyright(C) Zenritor System Development All rights reserved.";
        //テーブルの幅
        public static int glbWidthTable = 800;
        public static int glbWidthFolder = 250;
        public static int glbWidthFile = 400;
        public static int glbWidthDate = 150;
        //ソート条件
        public static String glbSort = "sort";
        public static String glbSortName = "name";
        public static String glbSortDate = "date";
        public static String glbSortSize = "size";
        public static String glbSortSeq = "sortSeq";
        public static String glbSortSeqA = "A";
        public static String glbSortSeqD = "D";
        //モード
        public static String glbFunc = "func";
        public static String glbFuncDisp = "disp";
        public static String glbFuncMkdir = "mkdir";
        public static String glbFuncUpload = "upload";
        public static String glbFuncOverWrite = "overwrite";
        public static String glbFuncDelCheck = "delcheck";
        public static String glbFuncDel = "delete";
        public static String glbFuncDownload = "download";
        public static String glbFuncAdmin = "admin";
        public static String glbFuncMenu = "menu";
        public static String glbFuncTop = "top";
        public static String glbFuncPassword = "password";
        public static String glbFuncSearch = "search";
        //UserType
        public static String glbUser = "user";
        public static String glbUserGuest = "guest";
        public static String glbUserAdmin = "admin";
        //ポジション
        public static String glbPosition = "position";
        public static String glbPositionUp = "up";
        //タイトル
        public static String glbTitle = "title";
        //公開フォルダ
        public static String glbDir = "dir";
        //----------------------------------------------------------
        //ログ出力処理
        //----------------------------------------------------------
        private static int intInitLog = 0;
        public static void logOut(String msg)
        {
            // With flgLog at 0 nothing is written; the field is private, so only this class can
            // turn logging on.
            if (flgLog == 0)
                return;
            bool bAppendFlag = true;
            // The first write after the class is loaded overwrites the log file and later writes
            // append to it, so the file holds only messages from the current run.
            if (intInitLog == 0)
            {
                bAppendFlag = false;
                intInitLog = 1;
            }
            StreamWriter sWri = new StreamWriter(@"c:\Temp\weblog.txt", bAppendFlag);
            sWri.WriteLine(msg);
            sWri.Close();
        }
        //----------------------------------------------------------
        //デバッグ出力処理
        //----------------------------------------------------------
        public static void printf(String strMessage)
        {
            Console.Out.WriteLine(strMessage);
        }
        //----------------------------------------------------------
        //スクランブル処理
        //----------------------------------------------------------
        private static int intScrambleKey = 1958;
        /// <summary>
        /// The table has 64 distinct characters, each usable in a URL without escaping; its length
        /// is the divisor in funcScramble, so changing the length or the order of this string
        /// changes every scrambled value.
        /// </summary>
        private static String strScrambleChar = "-abcdefghijklm56789ABCDEFGHIJKLM_nopqrstuvwxyz01234NOPQRSTUVWXYZ";
        private static char[] chrScramble = null;
        public static String funcScramble(String strMsg)
        {
            String strRetMsg = "";
            // Empty input or scrambling switched off falls back to URL encoding with Shift_JIS;
            // funcUnScramble does not undo this encoding and returns such input unchanged.
            if ((strMsg.Length == 0) || (flgScramble == 0))
            {
                Encoding enc = Encoding.GetEncoding("shift_jis");
                strRetMsg = System.Web.HttpUtility.UrlEncode(strMsg, enc);
                return strRetMsg;
            }
            //スクランブル配列を作成する
            if (chrScramble == null)
            {
                subInitScramble();
            }
            //文字をバイト配列に格納する
            byte[] bytData = System.Text.Encoding.Unicode.GetBytes(strMsg);
            //スクランブル配列のサイズ
            int totalSize = chrScramble.Length;
            //暗号化処理
            foreach (byte by in bytData)
            {
                // Each byte of the UTF-16 little-endian text becomes two table characters: adding
                // intScrambleKey gives 1958 to 2213, and the quotient and remainder by 64 pick
                // them. For "A" the bytes are 65 and 0: 65+1958=2023 gives 31 and 39, "Mt"; 0+1958
                // gives 30 and 38, "Ls"; so "A" becomes "MtLs", four output characters for each
                // input character.
                int diff = by + intScrambleKey;
                int intQuotient = diff / totalSize;
                int intRemainder = diff % totalSize;
                // 商を取得する処理
                strRetMsg += (chrScramble[intQuotient].ToString() + chrScramble[intRemainder].ToString());
            }
            return strRetMsg;
        }
        //----------------------------------------------------------
        //復号化処理
        //----------------------------------------------------------
        public static String funcUnScramble(String strMsg)
        {
            // Returns the input unchanged when scrambling is off or the text is empty.
            if ((strMsg.Length == 0) || (flgScramble == 0))
            {
                return strMsg;
            }
            //スクランブル配列を作成する
            if (chrScramble == null)
            {
                subInitScramble();
            }
            //文字となっていない場合(元々文字列)
            if ((strMsg.Length % 2) != 0)
            {
                // Scrambled text always has an even length, so an odd length is taken as not
                // scrambled and yields an empty string rather than the input.
                return "";
            }
            //スクランブル配列のサイズ
            int totalSize = chrScramble.Length;
            //CHAR配列に格納する
            char[] chrMsg = strMsg.ToCharArray();
            //メモリを確保する
            byte[] bytData = new byte[chrMsg.Length / 2];
            for (int i = 0, j = 0; i < strMsg.Length; i = i + 2)
            {
                // The two subtractions undo the key in the same split it was added: 1958/64 is 30
                // and 1958%64 is 38, so (q-30)*64 + (r-38) equals q*64+r-1958, the original byte.
                // "MtLs" gives (31-30)*64+(39-38)=65 and (30-30)*64+(38-38)=0, the two bytes of
                // "A".
                int intKeyPart = intScrambleKey / totalSize;
                int intUpper = (funcScrambleChar(chrMsg[i]) - intKeyPart) * totalSize;
                intKeyPart = intScrambleKey % totalSize;
                int intLower = funcScrambleChar(chrMsg[i + 1]) - intKeyPart;
                // A character not in the table makes funcScrambleChar return -1, which can drive
                // the sum below zero; the whole result is then an empty string.
                if (intUpper + intLower < 0)
                {
                    return "";
                }
                bytData[j++] = (byte)(intUpper + intLower);
            }
            //文字列に変換する
            return Encoding.Unicode.GetString(bytData);
        }
        //----------------------------------------------------------
        //復号化文字チェック
        //----------------------------------------------------------
        private static int funcScrambleChar(char cData)
        {
            // Returns the position of cData in the table, or -1 when absent; the table has no
            // repeated characters, so the position is unique.
            int i = 0;
            foreach (char cWork in chrScramble)
            {
                if (cWork == cData)
                {
                    return i;
                }
                i++;
            }
            return -1;
        }
        //----------------------------------------------------------
        //リンク配列の初期化
        //----------------------------------------------------------
        private static void subInitScramble()
        {
            // Copies the table string into chrScramble; both scramble methods call this while the
            // array is still null.
            chrScramble = new char[strScrambleChar.Length];
            int i = 0;
            foreach (char c in strScrambleChar)
            {
                chrScramble[i++] = c;
            }
        }
        //----------------------------------------------------------
        //新着情報取得処理
        //----------------------------------------------------------
        public static String funcGetNews(String strNewsFile)
        {
            // Each line is HTML-escaped and ends with <br>, so the result can be placed straight
            // into a page; '&' is replaced first so the entities added after it are not escaped
            // twice. A missing or unreadable file yields whatever was read so far, possibly an
            // empty string.
            StringBuilder sb = new StringBuilder();
            try
            {
                StreamReader sr = new StreamReader(strNewsFile, Encoding.GetEncoding("shift_jis"));
                while (sr.Peek() > -1)
                {
                    String strMsg = sr.ReadLine();
                    strMsg = strMsg.Replace("\n", "");
                    strMsg = strMsg.Replace("&", "&amp;");
                    strMsg = strMsg.Replace("<", "&lt;");
                    strMsg = strMsg.Replace(">", "&gt;");
                    strMsg = strMsg.Replace("\"", "&quot;");
                    sb.Append(strMsg + "<br>");
                }
                sr.Close();
                sr.Dispose();
            }
            catch (Exception)
            {

            }
            return sb.ToString();
        }
        //----------------------------------------------------------
        //パスワードファイル取得処理
        //----------------------------------------------------------
        public static String funcGetPassword(String strPasswordFile)
        {
            // Returns the first non-blank line, trimmed; a missing file, an empty file or one with
            // only blank lines gives an empty string, and a read error is swallowed.
            if (File.Exists(strPasswordFile) == false)
            {
                return "";
            }
            String strPass = "";
            try
            {
                StreamReader sr = new StreamReader(strPasswordFile, Encoding.GetEncoding("shift_jis"));
                while (sr.Peek() > -1)
                {
                    String strMsg = sr.ReadLine();
                    strPass = strMsg.Trim();
                    if (strPass.Length > 0)
                        break;
                }
                sr.Close();
                sr.Dispose();
            }
            catch (Exception)
            {

            }
            return strPass;
        }
        //----------------------------------------------------------
        //日時フォーマット処理
        //----------------------------------------------------------
        public static String funcConvertDate(DateTime dtDate)
        {
            // The '/' in the format is the custom date separator, so the character it produces
            // follows the current culture.
            return dtDate.ToString("yyyy/MM/dd HH:mm");
        }
        public static String funcConvertDate()
        {
            // Formats the current local time.
            return funcConvertDate(DateTime.Now);
        }
        //----------------------------------------------------------
        //拡張子とアイコン処理
        //----------------------------------------------------------
        public static String funcFileExtensionGif(String strExt)
        {
            // Matches only lowercase extensions without the dot, such as "pdf"; anything else,
            // including "XLS", "xlsx" or ".pdf", gets the default icon.
            String strFolder = "report_01.gif";
            switch (strExt)
            {
                case "xls":
                    strFolder = "excel_01.gif";
                    break;
                case "mdb":
                    strFolder = "access_01.gif";
                    break;
                case "html":
                    strFolder = "html_01.gif";
                    break;
                case "htm":
                    strFolder = "html_01.gif";
                    break;
                case "doc":
                    strFolder = "word_01.gif";
                    break;
                case "gif":
                    strFolder = "gif_01.gif";
                    break;
                case "pdf":
                    strFolder = "pdf_01.gif";
                    break;
                case "ptt":
                    strFolder = "ptt_01.gif";
                    break;
                case "jpeg":
                    strFolder = "jpeg_01.gif";
                    break;
                case "exe":
                    strFolder = "exe_01.gif";
                    break;
                case "dll":
                    strFolder = "exe_01.gif";
                    break;
            }
            return strFolder;
        }
        //----------------------------------------------------------
        //バイナリデータ比較処理
        //----------------------------------------------------------
        public static int byteIndexOf(byte[] org, byte[] dest)
        {
            return byteIndexOf(org, dest, 0);
        }
        public static int byteIndexOf(byte[] org, byte[] dest, int startIndex)
        {
            // Returns the first index at or after startIndex where dest appears whole in org, or
            // -1; null or empty arrays, or a dest longer than org, give -1 at once.
            if (org == null || dest == null)
            {
                return -1;
            }
            if (org.Length == 0 || dest.Length == 0 || org.Length < dest.Length)
            {
                return -1;
            }
            // The outer bound stops where dest would run past the end of org, so org[i + j] stays
            // in range. With org {1,2,3,2,3} and dest {2,3} the result is 1, or 3 when startIndex
            // is 2.
            for (int i = startIndex, ii = org.Length - dest.Length + 1; i < ii; i++)
            {
                for (int j = 0; j < dest.Length; j++)
                {
                    if (org[i + j] == dest[j])
                    {
                        if (j == dest.Length - 1)
                        {
                            return i;
                        }
                    }
                    else
                    {
                        break;
                    }
                }
            }
            return -1;
        }

        /// <summary>
        /// バージョン取得
        /// </summary>
        public static string funcGetVersion()
        {
            // Reads the version of the assembly that contains this code, not of the calling
            // assembly.
            System.Reflection.Assembly myAssembly = System.Reflection.Assembly.GetExecutingAssembly();
            System.Version ver = myAssembly.GetName().Version;
            return ver.ToString();
        }
    }
}
