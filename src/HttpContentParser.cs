/*
 * Reads a whole request body, decodes it with the given encoding or with UTF-8, and splits it into
 * name and value pairs on '&' and '=', storing them in Parameters. Parse runs once from either
 * constructor and sets Success only when at least one pair was kept. Names and values are trimmed
 * but not URL-decoded, so percent escapes and '+' stay as sent; a repeated name keeps its last value.
 */
using System;
using System.IO;
using System.Collections.Generic;
using System.Text;

namespace Contents
{
	// ストリームから、POSTデータ(application/x-www-form-urlencoded)を生成
	class HttpContentParser
	{       
        /// <summary>
		/// パラメータ情報
		/// </summary>
		public IDictionary<string,string> Parameters = new Dictionary<string,string>();

		/// <summary>
		/// コンストラクタ
		/// BODYのエンコードはUTF-8で処理
		/// </summary>
		/// <param name="stream">BODYのストリーム</param>
		public HttpContentParser(Stream stream)
		{
            Parse(stream, Encoding.UTF8);
		}
        
		/// <summary>
		///	コンストラクタ
		/// </summary>
		/// <param name="stream">BODYのストリーム</param>
		/// <param name="encoding">BODYのエンコード情報</param>
		public HttpContentParser( Stream stream , Encoding encoding )
		{
            Parse(stream, encoding);
		}

        private void Parse(Stream stream, Encoding encoding)
        {
            Success = false;
            byte[] bodys = Misc.ToByteArray(stream);
            string str = encoding.GetString(bodys);
            string key = string.Empty, val = string.Empty;
            bool buildVal = false;
            int index = 0;

            foreach (char c in str)
            {
                if (c == '=') buildVal = true;  //keyの取得が終了
                else if (c == '&')
                {
                    buildVal = false;   //valの取得が終了
                    AddParameter(key, val);
                    key = string.Empty;
                    val = string.Empty;
                }
                else if (!buildVal)     //keyを割り当て
                {
                    key += c;
                }
                else                    //valを割り当て
                {
                    val += c;
                }

                //終了処理
                if (++index == str.Length)
                {
                    AddParameter(key, val);
                    break;
                }
            }
            if (Parameters.Count != 0) Success = true;
        }

        private void AddParameter(string name, string value)
        {
            //フォームデータのnameとvalueの存在を確認
            if (!string.IsNullOrWhiteSpace(name) && !string.IsNullOrWhiteSpace(value))
                Parameters[name.Trim()] = value.Trim();
        }

		// パース結果フラグ
		public bool Success { get; private set; }
	}
}
