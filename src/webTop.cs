using System;
using System.IO;
using System.Text;

namespace Contents
{
	class webTop
	{
		clsEnvironments objEnvironments;
		clsConfigData objConfigdata;

		public webTop (clsEnvironments _objEnvironments)
		{
			objEnvironments = _objEnvironments;

			string strConfig = objEnvironments.funcGetValues (clsCommon.glbConfig);				
			this.objConfigdata = new clsConfigData (strConfig);						//未指定なら項目なし
		}

		public void subExecute()
		{
			StringBuilder sbMain = new StringBuilder ();
			foreach (clsConfigData.clsParameter objParam in this.objConfigdata.arrayConfig) {
				if (objParam.strName == "NEWS") {
					string strData = clsCommon.funcGetNews (objParam.strValue);
					// A NEWS box is written only when its text is non-empty, whereas a MENU box is
					// written even when its contents text is empty.
					if (strData.Length > 0) {
						sbMain.Append ("<table width=\"95%\" border=\"0\" cellspacing=\"6\" cellpadding=\"0\" bgcolor=\"#99ff99\">\n");
						sbMain.Append ("<tr><td>\n");
						sbMain.Append ("<table cellspacing=\"0\" width=\"100%\" bgcolor=\"#99ff99\">\n");
						sbMain.Append ("<tr>");
						sbMain.Append ("<th colspan=\"2\" bgcolor=\"#99ff99\" align=\"left\">\n");
						sbMain.Append ("<img src=\"" + clsCommon.glbImageFolder + "/p002lis.gif\">");
						sbMain.Append ("<font color=\"#08158E\">&nbsp;" + this.objConfigdata.strTitle + "からのお知らせ</font></th></tr>\n");
						sbMain.Append ("<tr><td bgcolor=\"white\"><b>" + strData + "</b></td></tr>");
						sbMain.Append ("</table></td></tr></table><br>\n");
					}
				}
			}
			StringBuilder sbMenu = new StringBuilder ();
			foreach (clsConfigData.clsParameter objParam in this.objConfigdata.arrayConfig) {
				if (objParam.strName == "MENU") {
					string[] strArray = objParam.strValue.Split (',');
				// The second MENU field is the folder, and the contents file is read from inside
				// it.
				string strNewsName =  strArray[1].Trim () + "/" + clsCommon.glbFileContents;
				string strData = clsCommon.funcGetNews (strNewsName);

					sbMenu.Append ("<table width=\"95%\" border=\"0\" cellspacing=\"6\" cellpadding=\"0\" bgcolor=\"#ffff66\">\n");
					sbMenu.Append ("<tr><td>\n");
					sbMenu.Append ("<table cellspacing=\"0\" width=\"100%\" bgcolor=\"#ffff66\">\n");
					sbMenu.Append ("<tr>");
					sbMenu.Append ("<th colspan=\"2\" bgcolor=\"#ffff66\" align=\"left\">\n");
					sbMenu.Append ("<img src=\"" + clsCommon.glbImageFolder + "/p002lis.gif\">");
					sbMenu.Append ("<font color=\"#08158E\">&nbsp;" + strArray[0] + "</font></th></tr>\n");
					sbMenu.Append ("<tr><td bgcolor=\"white\"><b>" + strData + "</b></td></tr>");
					sbMenu.Append ("</table></td></tr></table><br>\n");
				}
			}
			// LINK boxes are written into sbMenu after the MENU boxes, so they print in that
			// position.
			StringBuilder sbLink = new StringBuilder ();
			foreach (clsConfigData.clsParameter objParam in this.objConfigdata.arrayConfig) {
				if (objParam.strName == "LINK") {
					string[] strArray = objParam.strValue.Split (',');

					sbMenu.Append ("<table width=\"95%\" border=\"0\" cellspacing=\"6\" cellpadding=\"0\" bgcolor=\"#ff99ff\">\n");
					sbMenu.Append ("<tr><td>\n");
					sbMenu.Append ("<table cellspacing=\"0\" width=\"100%\" bgcolor=\"#ff99ff\">\n");
					sbMenu.Append ("<tr>");
					sbMenu.Append ("<th colspan=\"2\" bgcolor=\"#ff99ff\" align=\"left\">\n");
					sbMenu.Append ("<img src=\"" + clsCommon.glbImageFolder + "/p002lis.gif\">");
					sbMenu.Append ("<font color=\"#08158E\">&nbsp;" + strArray[0] + "</font></th></tr>\n");
					// The third LINK field is the box text; the first is its heading.
					sbMenu.Append ("<tr><td bgcolor=\"white\"><b>" + strArray[2] + "</b></td></tr>");
					sbMenu.Append ("</table></td></tr></table><br>\n");
				}
			}

			StringBuilder sbOutput = new StringBuilder ();
			string strBodyTag = "";
			sbOutput.Append ("Content-type: text/html\n");
			sbOutput.Append ("charset:" + clsCommon.glbCharset + "\n\n");
			sbOutput.Append ("<html><head><title>MENU</title>\n");
			sbOutput.Append ("<meta http-equiv=\"Content-Type\" content=\"text/html; charset=" + clsCommon.glbCharset + "\" />\n");
			sbOutput.Append ("<meta http-equiv=\"Pragma\" content=\"no-cache\" />\n");
			sbOutput.Append ("<meta http-equiv=\"Cache-Control\" content=\"no-cache\" />\n");
			sbOutput.Append ("<meta http-equiv=\"Expires\" content=\"0\" />\n");
			// The version string is used both in the description meta tag and in the footer.
			string strVersion = clsCommon.funcGetVersion ();
			strBodyTag = clsCommon.glbDefaultTitle + " " + strVersion + " " + clsCommon.glbCopyRight;
			sbOutput.Append ("<meta name=\"description\" content=\"" + strBodyTag + "\" />\n");
			sbOutput.Append ("</head>\n");
			if (objEnvironments.strBackground.Length > 0) {
				strBodyTag = "<body background=\"" + clsCommon.glbImageFolder + "/" + objEnvironments.strBackground + "\">\n";
			} else {
				strBodyTag = "<body>\n";
			}
			sbOutput.Append (strBodyTag);
			strBodyTag =  clsCommon.glbImageFolder + "/" + clsCommon.glbTopGif;
			// The same relative path is checked on disk against the working directory and used as
			// the image URL, so it has to resolve in both places.
			if (clsCommon.glbTopGif.Length > 0 && File.Exists (strBodyTag)) {
				sbOutput.Append("<center><img src=\"" + strBodyTag + "\"><hr size=2><br>\n");
			} else if (this.objConfigdata.strTitle.Length > 0) {
				sbOutput.Append("<center><font size=\"+2\"><b>" + this.objConfigdata.strTitle + "</b></font><hr size=\"2\"><br>\n");
			}
			// Any nonzero flgTrial adds a red notice naming strTrialLimit above the boxes.
			if (clsCommon.flgTrial != 0) {
				sbOutput.Append ("</center><font color=\"red\" size=\"+1\"><b>★注意：" + clsCommon.strTrialLimit + "で試用期間が終わります。</b></font><hr size=\"1\"><br><center>\n");
			}
			sbOutput.Append (sbMain);
			sbOutput.Append (sbMenu);
			sbOutput.Append (sbLink);
			sbOutput.Append ("<br><small>" + clsCommon.glbCopyRight + "<br>program version:" + strVersion + "</small>\n");
			sbOutput.Append ("</center></body></html>\n");

			clsCommon.printf (sbOutput.ToString());
		}


	}
}
