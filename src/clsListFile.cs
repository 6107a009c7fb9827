/*
 * Builds the listing of the current folder taken from clsEnvironments. Without a search pattern it
 * lists the folder's own files and subfolders; with a pattern it lists matches anywhere below.
 * Each path becomes a clsItem recording its display name, extension, attribute and last write
 * time. Items inside a locked subfolder, meaning one holding the view password file, blank
 * themselves and are dropped. Both lists are sorted by name ascending as they are built, and
 * callers can re-sort them through subFileSort and subFolderSort.
 */
using System;
using System.IO;
using System.Collections;

namespace Contents
{
	class clsListFile
	{
		private clsEnvironments objEnvironments;
		public clsListFile(clsEnvironments _objEnvironments) : this(_objEnvironments, "")
		{	
		}
		public ArrayList arrayFileList = new ArrayList();
		public ArrayList arrayFolderList = new ArrayList();

		/// <summary>
		/// Nothing is listed when strCurrentDir is empty, for instance when the request matched no
		/// root.
		/// </summary>
		public clsListFile(clsEnvironments _objEnvironments, string strParam)
		{
			objEnvironments = _objEnvironments;
			if (objEnvironments.strCurrentDir.Length  > 0) {	
				string strDirName = objEnvironments.strCurrentDir;
				this.subGetFile (strDirName, strParam);
				this.subGetFolder (strDirName, strParam);
			}
		}

		/// <summary>
		/// strAttr is "F" for a file, "D" for a folder, and empty with an empty strFullName when
		/// the item is hidden.
		/// </summary>
		public class clsItem
		{
			public string strFullName = "";
			public string strFileName = "";
			public string strExtension = "";
			public string strAttr = "";
			public DateTime	dtUpdate;
			/// <summary>
			/// For matches found in subfolders, the relative folder path becomes a prefix of the
			/// name. With current /d and file /d/sub/x.txt, the name is "sub / x" and the extension
			/// is "txt". The +1 skips the separator, so strCurrent is expected to have no trailing
			/// separator.
			/// </summary>
			public void subFileParse (string strFile, string strCurrent)
			{
				this.strFullName = strFile;
				this.strAttr = "F";
				string strUpperFolder = Path.GetDirectoryName (this.strFullName);
				if (strUpperFolder.Length > strCurrent.Length) {
					bool flgFolderView = this.funcIsViewFolder (strUpperFolder, strCurrent);
					if (flgFolderView == false) {
						this.strAttr = "";
						this.strFullName = "";
						return;
					}
					strUpperFolder = strUpperFolder.Substring(strCurrent.Length + 1);
				} else {
					strUpperFolder = "";
				}
				this.strExtension = Path.GetExtension (this.strFullName);
				if (this.strExtension.Length > 0) {
					if (this.strExtension.Substring(0,1) == ".") {
						this.strExtension = this.strExtension.Substring(1);
					}
				}
				this.strFileName = Path.GetFileNameWithoutExtension (this.strFullName);
				if (strUpperFolder.Length > 0) this.strFileName = strUpperFolder + " / " + this.strFileName;
				this.dtUpdate = File.GetLastWriteTime (this.strFullName);
			}
			/// <summary>
			/// Climbs from the item's folder up to, but not including, the current folder. A view
			/// password file anywhere on that path hides the item. The current folder itself is
			/// left to the password check in clsEnvironments.
			/// </summary>
			private bool funcIsViewFolder(string strFolder, string strCurrent)
			{
				if (strFolder.Length == 0) return true;													//不明ならスルー
				for (; strFolder.Length > strCurrent.Length; strFolder = Path.GetDirectoryName (strFolder)) {	//検索開始フォルダまでの途中のロックも有効
					string strPassFile = strFolder + "/" + clsCommon.glbFilePassView;
					if (File.Exists (strPassFile)) {
						return false;
					}
				}
				return true;

			}
			/// <summary>
			/// Folder prefixes are joined with a backslash rather than " / ". Folder names are
			/// split like file names, so a folder named v1.2 shows as "v1" with extension "2".
			/// </summary>
			public void subFolderParse (string strFolder,string strCurrent)
			{
				this.strFullName = strFolder;
				this.strAttr = "D";
				clsCommon.logOut ("strFullName:[" + this.strFullName + "]");
				string strPath = Path.GetDirectoryName (this.strFullName);
				clsCommon.logOut("strPath:[" + strPath + "]");
				if (strPath.Length > strCurrent.Length) {
					bool flgFolderView = this.funcIsViewFolder (strPath, strCurrent);
					if (flgFolderView == false) {
						this.strAttr = "";
						this.strFullName = "";
						return;
					}
					strPath = strPath.Substring(strCurrent.Length + 1);
				} else {
					strPath = "";
				}

				this.strExtension = Path.GetExtension (this.strFullName);
				if (this.strExtension.Length > 0) {
					if (this.strExtension.Substring(0,1) == ".") {
						this.strExtension = this.strExtension.Substring(1);
					}
				}
				this.strFileName = Path.GetFileNameWithoutExtension (this.strFullName);
				if (strPath.Length > 0) this.strFileName = strPath + "\\" + this.strFileName;
				this.dtUpdate = File.GetLastWriteTime (this.strFullName);

			}
		}
		//ソート用のクラス
		public class clsSortFile : IComparer
		{
			private bool flgSortUp = true;
			private string strName = clsCommon.glbSortName;
			public clsSortFile(bool _flgSortUp, string _name)
			{
				this.flgSortUp = _flgSortUp;
				this.strName = _name;
			}
			int IComparer.Compare(object x, object y)
			{
				clsItem objX = ((clsItem) x);
				clsItem objY = ((clsItem) y);
				if (this.strName == clsCommon.glbSortName) {
					int result = string.Compare (objX.strFileName, objY.strFileName);
					if (this.flgSortUp == false) {												//降順なら逆順にする
						return (result * -1);
					} else {
						return result;
					}
				} else if (this.strName == clsCommon.glbSortDate) {
					int result = 0;
					if (objX.dtUpdate < objY.dtUpdate) result = -1;
					else if (objX.dtUpdate > objY.dtUpdate) result = 1;
					if (this.flgSortUp == false) {
						return (result * -1);
					} else {
						return result;
					}

				} else {
					return 0;
				}
			}
		}

		/// <summary>
		/// Folders are always ordered by name; only the direction can change.
		/// </summary>
		public class clsSortFolder : IComparer
		{
			private bool flgSortUp = true;
			public clsSortFolder(bool _flgSortUp)
			{
				this.flgSortUp = _flgSortUp;
			}
			int IComparer.Compare(object x, object y)
			{
				clsItem objX = ((clsItem) x);
				clsItem objY = ((clsItem) y);
				int result = string.Compare(objX.strFileName, objY.strFileName);
				if (this.flgSortUp == false) {												//降順なら逆順にする
					return (result * -1);
				} else {
					return result;
				}
			}
		}

		private void subGetFile(string strFolder, string strParam)
		{
			string[] arrayFile;
			// A pattern makes the search recursive; otherwise only direct children are listed.
			if (strParam.Length > 0) arrayFile = Directory.GetFiles (strFolder, strParam, SearchOption.AllDirectories);
			else arrayFile = Directory.GetFiles (strFolder, "*");
			foreach (string strFile in arrayFile) {
				clsItem objItem = new clsItem ();
				objItem.subFileParse (strFile, objEnvironments.strCurrentDir);
				if (objItem.strFullName.Length > 0) arrayFileList.Add (objItem);
			}
			// The initial order is name ascending regardless of the sort settings held in
			// clsEnvironments.
			this.subFileSort (true, clsCommon.glbSortName);					//整列を行う
		}
		private void subGetFolder(string strFolder, string strParam)
		{
			string[] arrayFolder;
			if (strParam.Length > 0) arrayFolder = Directory.GetDirectories (strFolder, strParam, SearchOption.AllDirectories);
			else arrayFolder = Directory.GetDirectories (strFolder, "*");
			foreach (string strFile in arrayFolder) {
				clsItem objItem = new clsItem ();
				objItem.subFolderParse (strFile, objEnvironments.strCurrentDir);
				if (objItem.strFullName.Length > 0) arrayFolderList.Add (objItem);
			}
			this.subFolderSort (true);						//整列を行う
		}



		public void subFileSort(bool flgSortUp, string strItem)
		{
			IComparer myComparer = new clsSortFile(flgSortUp, strItem);
			arrayFileList.Sort(myComparer);
		}

		public void subFolderSort(bool flgSortUp)
		{
			IComparer myComparer = new clsSortFolder(flgSortUp);
			arrayFolderList.Sort(myComparer);
		}

	}
}
