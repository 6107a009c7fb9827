/*
 * Renders the navigation frame page as a CGI response, using the config file named in the request.
 * For each MENU entry it writes a JavaScript function that loads the program, with the scrambled
 * config and title, into the parent's subform frame. For each LINK entry it writes a function that
 * opens the link in a new window. A single counter numbers both groups, so function names lc1, lc2
 * and so on never clash. The page ends with a link that returns the subform to the top view.
 */
using System;
using System.Text;

//toolbar
namespace Contents
{
	class webMenu
	{
		clsEnvironments objEnvironments;
		clsConfigData objConfigdata;

		public webMenu (clsEnvironments _objEnvironments)
		{
			objEnvironments = _objEnvironments;

			string strConfig = objEnvironments.funcGetValues (clsCommon.glbConfig);				
			this.objConfigdata = new clsConfigData (strConfig);						//未指定なら項目なし
		}

		public void subExecute()
		{
			int nNumber = 0;
			StringBuilder sbJavascriptFunction = new StringBuilder ();
			StringBuilder sbMenu = new StringBuilder ();
			foreach (clsConfigData.clsParameter objParam in this.objConfigdata.arrayConfig) {
				if (objParam.strName == "MENU") {
					nNumber++;
					string[] strArray = objParam.strValue.Split (',');
					// Values are scrambled here; clsEnvironments unscrambles query values when
					// scrambling is enabled.
					string strParam = clsCommon.glbConfig + "=" + clsCommon.funcScramble (this.objConfigdata.strFileConfig) + "&" + clsCommon.glbTitle + "=" + clsCommon.funcScramble (strArray [0]);
					// The second MENU entry, for example, produces function lc2, which its anchor
					// below calls.
					string strFunctionMenu = "\tfunction lc" + nNumber + "() {\n\t    urlLoc = makeLoc(\"" + strParam + "\");\n\t    openSubform (urlLoc);return;\n  }\n";
					sbJavascriptFunction.Append (strFunctionMenu);
					string strImage = "<img src=\"" + clsCommon.glbImageFolder + "/pin_o.gif\"><a href=\"javascript:lc" + nNumber + "()\"><b><font size=\"+0\">" + strArray[0] + "</font></b></a><br>\n";
					sbMenu.Append (strImage);
				}
			}
			int nSeparator = 0;
			foreach (clsConfigData.clsParameter objParam in this.objConfigdata.arrayConfig) {
				if (objParam.strName == "LINK") {
					nNumber++;
					string[] strArray = objParam.strValue.Split (',');
					string strFunctionLink =  "\tfunction lc" + nNumber + "() {\n\t    window.open(\"http://" + strArray[1].Trim () + "\",\"\",\"\");\n  }\n";
					sbJavascriptFunction.Append (strFunctionLink);
					// The separator line is written only before the first LINK entry.
					if (nSeparator == 0){
						sbMenu.Append("<HR size='1'>\n");
					}
					nSeparator++;
					string strImage = "<img src=\"" + clsCommon.glbImageFolder + "/pin_p.gif\"><a href=\"javascript:lc" + nNumber + "()\"><b><font size=\"+0\">" + strArray[0] + "</font></b></a><br>\n";
					sbMenu.Append (strImage);
				}
			}

			StringBuilder sbOutput = new StringBuilder ();
			string strBodyTag = "";
			// The blank line after the charset line ends the CGI headers.
			sbOutput.Append ("Content-type: text/html\n");
			sbOutput.Append ("charset:" + clsCommon.glbCharset + "\n\n");
			sbOutput.Append ("<html><head><title>webMenu</title>\n");
			sbOutput.Append ("<meta http-equiv=\"Content-Type\" content=\"text/html; charset=" + clsCommon.glbCharset + "\" />\n");
			sbOutput.Append ("<meta http-equiv=\"Pragma\" content=\"no-cache\" />\n");
			sbOutput.Append ("<meta http-equiv=\"Cache-Control\" content=\"no-cache\" />\n");
			sbOutput.Append ("<meta http-equiv=\"Expires\" content=\"0\" />\n");
			sbOutput.Append ("<script language=\"JavaScript\">\n");
			sbOutput.Append (" function makeLoc(param) {\n");
			sbOutput.Append ("     url=\"" + clsCommon.glbUrl + "?\"+param;\n");
			sbOutput.Append ("     return url;\n");
			sbOutput.Append (" }\n");
			sbOutput.Append (" function openSubform(urlLoc) {\n");
			// Loads the subform frame, then reloads this menu page.
			sbOutput.Append ("     parent.subform.location.href=urlLoc;\n");
			sbOutput.Append ("     location.reload();\n");		//reloadちょっと強引
			sbOutput.Append ("     return;\n");
			sbOutput.Append (" }\n");
			// The top link passes the config and glbFuncTop as the function value, both scrambled.
			string strTop = clsCommon.glbConfig + "=" + clsCommon.funcScramble (this.objConfigdata.strFileConfig) + "&" + clsCommon.glbFunc + "=" + clsCommon.funcScramble (clsCommon.glbFuncTop);
			sbOutput.Append ("\tfunction topSubform() {\n");
			sbOutput.Append ("\t    urlLoc = makeLoc(\"" + strTop + "\");\n");
			sbOutput.Append ("\t    openSubform (urlLoc);return;\n");
			sbOutput.Append ("  }\n");
			sbOutput.Append (sbJavascriptFunction);
			sbOutput.Append ("//--></script></head>\n");
			// The background comes from the BACKGROUND query value captured in clsEnvironments.
			if (objEnvironments.strBackground.Length > 0) {
				strBodyTag = "<body background='" + clsCommon.glbImageFolder + "/" + objEnvironments.strBackground + "'>\n";
			} else {
				strBodyTag = "<body>\n";
			}
			sbOutput.Append (strBodyTag);
			strBodyTag = "<img src=\"" + clsCommon.glbImageFolder + "/p004lis.gif\"><b><font color=#08158E>&nbsp;メニュー</font></b>\n";
			sbOutput.Append (strBodyTag);
			sbOutput.Append ("<hr size=\"2\">\n");
			sbOutput.Append (sbMenu);
			sbOutput.Append ("<hr size=\"1\">\n");
			strBodyTag = "<img src=\"" + clsCommon.glbImageFolder + "/pin_o.gif\"><a href=\"javascript:topSubform()\">\n";
			strBodyTag += "<b><font size=\"+0\">トップ</font></b></a></body></html>\n";
			sbOutput.Append (strBodyTag);

			clsCommon.printf (sbOutput.ToString());
		}


	}
}
