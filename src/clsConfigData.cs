/*
 * Reads a Shift_JIS settings file of "name|value" lines once, when the object is built, and keeps
 * every parsed pair in arrayConfig in file order. The constructor stores the path and runs
 * subParse, which strips each line with funcTrimComment and hands what remains to
 * clsParameter.funcParse; pairs named TITLE or NEWS also replace strTitle and strNews. If the file
 * cannot be read, the error goes to clsCommon.logOut and the fields keep their defaults, along
 * with any pairs read before the failure.
 */
using System;
using System.Collections;
using System.Text;
using System.IO;

namespace Contents
{
    class clsConfigData
    {
        public String strFileConfig = "";
        public String strTitle = "WEBファイル共有";
        public String strNews = "";
        /// <summary>
        /// Holds clsParameter objects; a name may appear more than once, and for TITLE and NEWS the
        /// last occurrence is the one left in strTitle and strNews.
        /// </summary>
        public ArrayList arrayConfig = new ArrayList();
        //----------------------------------------------------------
        //コンストラクタ
        //----------------------------------------------------------
        public clsConfigData(String _strFileConfig)
        {
            strFileConfig = _strFileConfig;
            subParse();
        }
        //----------------------------------------------------------
        //パース処理
        //----------------------------------------------------------
        private void subParse()
        {
            try
            {
                StreamReader sr = new StreamReader(strFileConfig, Encoding.GetEncoding("shift_jis"));
                while (sr.Peek() > -1)
                {
                    String strItem = sr.ReadLine();
                    //コメント部分はカットする
                    strItem = funcTrimComment(strItem);
                    //文字列がなければ次へ
                    if (strItem.Length <= 0)
                        continue;
                    //項目を取り出す
                    clsParameter clsParam = new clsParameter();
                    // A line that does not split into exactly two parts on '|' is skipped without
                    // notice, so a value that itself contains '|' is rejected.
                    if (clsParam.funcParse(strItem) == true)
                    {
                        arrayConfig.Add(clsParam);
                        if (clsParam.strName == "TITLE")
                            strTitle = clsParam.strValue;
                        if (clsParam.strName == "NEWS")
                            strNews = clsParam.strValue;
                    }
                }
                sr.Close();
                sr.Dispose();
            }
            catch (Exception ex)
            {
                clsCommon.logOut("clsConfigData:" + ex.Message);
            }
        }
        //----------------------------------------------------------
        //コメント部分をトリムする
        //----------------------------------------------------------
        private String funcTrimComment(String strLine)
        {
            String strRet = strLine.Trim();
            // Everything from the first '#' on is dropped, so '#' can never be part of a value; a
            // line "TITLE|x # note" leaves "TITLE|x ", whose trailing space funcParse trims.
            int intIndex = strRet.IndexOf('#');
            if (intIndex < 0)
                return strRet;
            return strRet.Substring(0, intIndex);
        }
        //----------------------------------------------------------
        //パラメータクラス
        //----------------------------------------------------------
        public class clsParameter
        {
            public bool funcParse(String s)
            {
                String[] sarray = s.Split('|');
                // Both halves are trimmed but may be empty, so "TITLE|" is accepted and sets the
                // title to an empty string.
                if (sarray.Length != 2)
                    return false;
                strName = sarray[0].Trim();
                strValue = sarray[1].Trim();
                return true;
            }
            public String strName = "";
            public String strValue = "";
        }
    }
}
