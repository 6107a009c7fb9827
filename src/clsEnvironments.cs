/*
 * Collects the CGI request state for one run. It reads the query string and, for POST requests,
 * the body from standard input, and stores both as name/value lists. From those lists it derives
 * the working folder, sort settings, admin flag and passwords. The constructor fixes the order:
 * the query is parsed first, so the config, title and folder values exist before the config's MENU
 * entries are matched to pick a root folder. Once the root is known, the current folder is forced
 * under it, and password files are read from the root and from the current folder upward. Other
 * classes then read request values through funcGetValues and funcGetPostValues.
 */
using System;
using System.IO;
using System.Text;
using System.Collections;
using System.Collections.Specialized;

namespace Contents
{
	class clsEnvironments
	{
		/// <summary>
		/// Set only for a multipart POST in subParseMultiPartForm; it stays null for GET and
		/// url-encoded posts.
		/// </summary>
		public clsMultiPart objPart;
		public string strTempFolder = "";
		public string strFuncName = clsCommon.glbFuncDisp;
		public string strBackground = clsCommon.glbBackground;
		/// <summary>
		/// Filled from the glbDir query value while parsing, then replaced by the root folder if it
		/// is empty or outside the root.
		/// </summary>
		public string strCurrentDir = "";
		public string strRootDir = "";
		public string strAdminPassword = "";
		public string strDispPassword = "";
		public bool flgAdmin = false;
		public string strSortItem = clsCommon.glbSortName;
		public string strSortSeq = clsCommon.glbSortSeqA;
		/// <summary>
		/// Shift_JIS is the encoding used to URL-decode query and post text and to turn the raw
		/// body into a string.
		/// </summary>
		private Encoding encSjis = Encoding.GetEncoding ("Shift_JIS");

		public clsEnvironments()
		{
			string strWork = "";
			this.subSetTempFolder();
			this.subGetEnvironment();
			// The folder is looked up in the query list again only when parsing left it empty.
			if (this.strCurrentDir.Length == 0) {
				strWork = this.funcGetValues (clsCommon.glbDir);
				if (strWork.Length > 0) {
					this.strCurrentDir = strWork;
				}
			}
			strWork = this.funcGetValues (clsCommon.glbSort);
			if (strWork.Length > 0) {
				this.strSortItem = strWork;
			}
			strWork = this.funcGetValues (clsCommon.glbSortSeq);
			if (strWork.Length > 0) {
				this.strSortSeq = strWork;
			}
			// Only a value exactly equal to glbUserAdmin turns admin on; any other value leaves it
			// false.
			strWork = this.funcGetValues (clsCommon.glbUser);			
			if (strWork.Length > 0) {
				if (strWork == clsCommon.glbUserAdmin) {
					this.flgAdmin = true;
				}
			}
			// Must run after the folder and query values are in place, because it validates
			// strCurrentDir against the root and reads the password files.
			this.subSetRootFolder();
			if (this.strRootDir.Length == 0) this.strCurrentDir = "";			//MENUにないフォルダは表示しない
			if (this.strAdminPassword.Length == 0) this.flgAdmin = false;		//管理者パスワードがなければ管理者モードなし
		}

		/// <summary>
		/// Matches MENU entries of the form title,folder in the config named by the glbConfig query
		/// value. When the first field equals the glbTitle query value, the second field becomes
		/// the root. For example, "Docs,/srv/docs" with title "Docs" sets the root to /srv/docs.
		/// With no config or no match, strRootDir stays empty. Every matching entry is processed,
		/// so the last match sets the root.
		/// </summary>
		private void subSetRootFolder()
		{
			string strConfig = this.funcGetValues (clsCommon.glbConfig);				
			if (strConfig.Length == 0) {
				return;
			}
			string strTitle = this.funcGetValues (clsCommon.glbTitle);				
			clsConfigData objConfigdata = new clsConfigData (strConfig);
			foreach (clsConfigData.clsParameter objParam in objConfigdata.arrayConfig) {
				if (objParam.strName == "MENU") {
					string[] sArray = objParam.strValue.Split (',');
					if (sArray [0] == strTitle) {
						this.strRootDir = sArray [1];
						// A requested folder that is empty or lies outside the root falls back to
						// the root itself.
						if (this.strCurrentDir.Length == 0 || !this.funcIsUnderRoot (this.strCurrentDir)) {
							this.strCurrentDir = this.strRootDir;
						}
						// Passwords are read only after strCurrentDir is final, since the
						// view-password search starts from it.
						this.subSetAdminPassword ();
						this.subSetDispPassword ();
					}
				}
			}
		}
		/// <summary>
		/// Both paths are made absolute and stripped of trailing separators. The folder counts as
		/// under the root when it equals the root, or starts with the root plus a separator,
		/// compared case-insensitively. The separator keeps /srv/docs2 from counting as under
		/// /srv/docs. Any exception from GetFullPath, such as for an empty or null path, yields
		/// false.
		/// </summary>
		public bool funcIsUnderRoot(string strDir)
		{
			try {
				string strRoot = Path.GetFullPath (this.strRootDir).TrimEnd (Path.DirectorySeparatorChar, Path.AltDirectorySeparatorChar);
				string strFull = Path.GetFullPath (strDir).TrimEnd (Path.DirectorySeparatorChar, Path.AltDirectorySeparatorChar);
				return strFull.Equals (strRoot, StringComparison.OrdinalIgnoreCase)
					|| strFull.StartsWith (strRoot + Path.DirectorySeparatorChar, StringComparison.OrdinalIgnoreCase);
			} catch (Exception) {
				return false;
			}
		}
		private void subSetTempFolder()
		{
			this.strTempFolder = Environment.GetFolderPath (Environment.SpecialFolder.Personal);
		}
		private void subSetAdminPassword()
		{
			if (this.strRootDir.Length == 0) {
				return;
			}
			// The admin password file is looked for only in the root folder, never in subfolders.
			string strPassword = this.strRootDir + "/" + clsCommon.glbFilePassAdmin;
			string strPass =clsCommon.funcGetPassword (strPassword);
			if (strPass.Length > 0) {
				this.strAdminPassword = strPass;
			}
		}
		private void subSetDispPassword()
		{
			if (this.strCurrentDir.Length == 0) {
				return;
			}
			// Walks from the current folder toward the root, moving to the parent on each step,
			// and keeps the nearest password found. With current /srv/docs/a/b and root /srv/docs,
			// it checks b, then a, then docs, and stops at /srv because that fails the under-root
			// test. If GetDirectoryName returns null at a drive root, funcIsUnderRoot returns
			// false, which also ends the loop.
			for (string strDir = this.strCurrentDir; this.strDispPassword.Length == 0 && this.funcIsUnderRoot (strDir); strDir = Path.GetDirectoryName (strDir)) {	//上位フォルダのロックも有効
				string strPassword = strDir + "/" + clsCommon.glbFilePassView;
				string strPass =clsCommon.funcGetPassword (strPassword);
				if (strPass.Length > 0) {
					this.strDispPassword = strPass;
				}
			}
		}
		/// <summary>
		/// One request name/value pair, filled either directly by the parsers below or by one of
		/// the three parse methods.
		/// </summary>
		public class webParameter
		{
			public string strName = "";
			public string strValue = "";
			private Encoding encSjis = Encoding.GetEncoding ("Shift_JIS");
			/// <summary>
			/// Accepts only a value made entirely of %XX triples, each turned into one character.
			/// For example, "a=%41%42" yields name "a" and value "AB". Characters are appended to
			/// strValue, so a fresh object is expected. On failure, strName is already set and any
			/// characters decoded so far remain.
			/// </summary>
			public bool funcParseHexString(string strParameter)
			{
				string[] sa1 = strParameter.Split ('=');
				if (sa1.Length != 2) {														//invalid parameter(name = value)
					return false;
				}
				this.strName = sa1 [0];
				string strWork = sa1 [1].Trim ();														//removed space(& tab)
				for (int ix = 0; ix < strWork.Length; ix += 3) {
					string stHex = strWork.Substring (ix, Math.Min (3, strWork.Length - ix));
					if (stHex.Length != 3) {													//invalid string(%xx)
						return false;
					}
					if (stHex.Substring (0, 1) != "%") {										//invalid string(%xx)
						return false;
					}
					stHex = stHex.Substring (1);
					int iCode = 0;
					System.Globalization.CultureInfo culture = System.Globalization.CultureInfo.InvariantCulture;
					if (!int.TryParse (stHex, System.Globalization.NumberStyles.HexNumber, culture, out iCode)) {
						return false;																//invalid hex string
					}
					this.strValue = this.strValue + Convert.ToChar (iCode);
				}
				return true;
			}

			/// <summary>
			/// With scrambling off, it falls back to plain URL decoding. Otherwise the value is
			/// unscrambled, and an empty result counts as a failure.
			/// </summary>
			public bool funcParseScrambleString(string strParameter)
			{
				if (clsCommon.flgScramble == 0) {
					return this.funcParseNormalString (strParameter);
				}
				string[] sa1 = strParameter.Split ('=');
				if (sa1.Length != 2) {														//invalid parameter(name = value)
					return false;
				}
				this.strName = sa1 [0];
				string strWork = sa1 [1].Trim ();														//removed space(& tab)
				this.strValue = clsCommon.funcUnScramble(strWork);							//load Scramble
				if (this.strValue.Length == 0) {
					return false;
				}
				return true;
			}
			/// <summary>
			/// The whole parameter is decoded before splitting, so an encoded '=' inside the value
			/// becomes an extra separator and the parameter is rejected.
			/// </summary>
			public bool funcParseNormalString(string strParameter)
			{
				string[] sa1 = System.Web.HttpUtility.UrlDecode (strParameter, this.encSjis).Split ('=');
				if (sa1.Length != 2) {														//invalid parameter(name = value)
					return false;
				}
				this.strName = sa1 [0];
				this.strValue = sa1 [1];
				return true;
			}
		}
		/// <summary>
		/// Raw request body as read from standard input.
		/// </summary>
		public byte[] bPostData;
		/// <summary>
		/// Query-string parameters, kept in arrival order.
		/// </summary>
		public ArrayList arrayParameter = new ArrayList();
		/// <summary>
		/// Parameters from the POST body, plus "fname" for a multipart upload.
		/// </summary>
		public ArrayList arrayPost = new ArrayList();
		/// <summary>
		/// Linear search that returns the first pair with an exactly matching name. A missing name
		/// and an empty value both give "".
		/// </summary>
		public  string funcGetValues(string strName)
		{
			foreach (webParameter objWebParameter in this.arrayParameter) {
				if (objWebParameter.strName == strName) {
					return objWebParameter.strValue;
				}
			}
			return "";
		}
		public string funcGetPostValues(string strName)
		{
			foreach (webParameter objWebParameter in this.arrayPost) {
				if (objWebParameter.strName == strName) {
					return objWebParameter.strValue;
				}
			}
			return "";
		}


		/// <summary>
		/// Query parameters are always parsed. For POST, only the exact content type
		/// application/x-www-form-urlencoded takes the form path, so a type carrying a charset
		/// suffix or any other type goes to the multipart parser.
		/// </summary>
		private void subGetEnvironment()
		{
			string strQueryString = Environment.GetEnvironmentVariable("QUERY_STRING");								//Get Method
			string strRequestMethod = Environment.GetEnvironmentVariable("REQUEST_METHOD");
			this.subParseQueryString (strQueryString);											//Parse getting parameters

			if (strRequestMethod == "POST") {											//post Method
				string strContentType = Environment.GetEnvironmentVariable ("CONTENT_TYPE");
				if (strContentType == "application/x-www-form-urlencoded") {
					this.subParsePostString ();		//file upload以外(f)	
				} else {
					this.subParseMultiPartForm();		
				}
			}
		}

		/// <summary>
		/// When scrambling is on, each value is unscrambled, and the raw value is kept if
		/// unscrambling returns empty. Duplicate keys come back from NameValueCollection as one
		/// comma-joined value.
		/// </summary>
		private void subParseQueryString(string strQueryString)
		{
			if (strQueryString.Length == 0) {
				return;
			}
			NameValueCollection nvc1 = System.Web.HttpUtility.ParseQueryString (strQueryString, this.encSjis);
			foreach (string strKey in nvc1.AllKeys) {
				string strWork = nvc1[strKey];
				string strWork1 = "";
				if (clsCommon.flgScramble != 0) {
					strWork1 = clsCommon.funcUnScramble (strWork);
					if (strWork1.Length > 0) strWork = strWork1;
				}
				webParameter objWork = new webParameter ();
				objWork.strName = strKey;
				objWork.strValue = strWork;
				this.arrayParameter.Add (objWork);
				// These three names are also copied into fields, where the constructor and page
				// renderers read them.
				if (objWork.strName == clsCommon.glbFunc) {									//mode value
					this.strFuncName = objWork.strValue;
				}
				if (objWork.strName == "BACKGROUND") {
					this.strBackground = objWork.strValue;
				}
				if (objWork.strName == clsCommon.glbDir) {
					this.strCurrentDir = objWork.strValue;
				}					
			}
		}

		/// <summary>
		/// Only the upload's file name becomes a post value; the file bytes stay in
		/// objPart.bFileData.
		/// </summary>
		public void subParseMultiPartForm()
		{
			funcReadPostData ();													//C#でpostを読む
			objPart = new clsMultiPart(this.bPostData);
			if (objPart.strUploadFileName.Length > 0) {										//ファイル名をpost値に追加
				webParameter objWork = new webParameter ();
				objWork.strName = "fname";
				objWork.strValue = objPart.strUploadFileName;
				this.arrayPost.Add (objWork);
			}

		}

		/// <summary>
		/// Every value except the four listed keys is unscrambled. Unlike the query parser, the
		/// unscrambled result is stored even when it is empty.
		/// </summary>
		private void subParsePostString()
		{
			string strPostString = funcGetPostString ();
			if (strPostString.Length > 0) {
				NameValueCollection nvc1 = System.Web.HttpUtility.ParseQueryString (strPostString, this.encSjis);
				foreach (string strKey in nvc1.AllKeys) {
					string strWork = nvc1[strKey];
					webParameter objWork = new webParameter ();
					objWork.strName = strKey;
					if (strKey == "password" || strKey == "fname" || strKey == "condition" || strKey == "select") objWork.strValue = strWork;			//条件等は暗号化不要
					else objWork.strValue = clsCommon.funcUnScramble (strWork);
					this.arrayPost.Add (objWork);
				}
			}
		}
		private string funcGetPostString()
		{
			funcReadPostData ();													//C#でpostを読む

			return this.encSjis.GetString(this.bPostData);
		}
		/// <summary>
		/// Reads CONTENT_LENGTH bytes from standard input. Bodies under 4096 bytes are read in one
		/// call; larger ones are read in chunks of up to 4096 bytes into a preallocated array,
		/// stopping early at end of stream. For example, 10000 bytes are read as 4096, 4096 and
		/// 1808. A non-numeric length parses to 0 and gives an empty array. The return value is the
		/// array size, not the number of bytes actually read.
		/// </summary>
		private int funcReadPostData()
		{
			var binReader = new BinaryReader(Console.OpenStandardInput ());
			int nLength = 0;
			string strLength = Environment.GetEnvironmentVariable("CONTENT_LENGTH");									//get post size
			if (strLength.Length > 0) {
					int.TryParse (strLength, out nLength);
					this.bPostData = new byte[nLength];														//make post data

					int nReaded;
					if (nLength < 4096) {
						this.bPostData = binReader.ReadBytes (nLength);
					} else {
						int nAddpoint = 0;
						while (nLength > 0) {
							int nMAXReqd = 4096;
							if (nLength < 4096) nMAXReqd = nLength;
							nReaded = binReader.Read (this.bPostData, nAddpoint, nMAXReqd);
							if (nReaded <= 0) break;
							nAddpoint += nReaded;
							nLength -= nReaded;
						}
					}
					binReader.Close ();
				return this.bPostData.Length;
			} else {
				return 0;
			}
		}

	}
}
