/*
 * Serves one CGI-style request for a web file browser. subExecute reads the requested function
 * from objEnvironments and either hands off to webMenu or webTop, or runs the trial check, the
 * view-password gate and the admin-only gate before dispatching. HTML paths write through
 * clsCommon.printf in three parts: a header, body fragments and a footer. Download instead streams
 * raw file bytes after its own headers. Body builders assemble folder, file, search, news and
 * admin sections as strings, with links built by funcMakeLink. subAdmin and subDeleteCheck change
 * objEnvironments before the listing runs, so their order in subExecute matters.
 */
using System;
using System.Text;
using System.IO;
using System.Web;

namespace Contents
{
    class webContents
    {
        /// <summary>
        /// Request state shared by every method here: function name, current and root directories,
        /// passwords, sort settings, posted values and the admin flag. subAdmin and subDeleteCheck
        /// write back into it, and later steps in the same request read those changes.
        /// </summary>
        public clsEnvironments objEnvironments = new clsEnvironments();

        public void subExecute()
        {
            // Menu and top pages are delegated to other classes and skip the trial, password and
            // admin checks below.
            if (objEnvironments.strFuncName == clsCommon.glbFuncMenu)
            {
                webMenu objMenu = new webMenu(objEnvironments);
                objMenu.subExecute();
            }
            else if (objEnvironments.strFuncName == clsCommon.glbFuncTop)
            {
                webTop objTop = new webTop(objEnvironments);
                objTop.subExecute();
            }
            else
            {
                //試用版チェック
                if (clsCommon.flgTrial != 0)
                {
                    // funcCheckTrial has already written a full error page when it returns false,
                    // so returning here keeps a second page from being appended.
                    if (!funcCheckTrial())
                    {
                        return;
                    }
                }
                //パスワードの処理
                if (objEnvironments.strFuncName == clsCommon.glbFuncPassword ||
                    objEnvironments.strFuncName == clsCommon.glbFuncDisp ||
                    objEnvironments.strFuncName == clsCommon.glbFuncDownload ||
                    objEnvironments.strFuncName == clsCommon.glbFuncSearch)
                {
                    // Viewing, searching and downloading need the display password posted in the
                    // same request; any mismatch with strDispPassword shows the password form
                    // instead, which re-posts to the requested function.
                    string strPassword = objEnvironments.funcGetPostValues("password");
                    if (objEnvironments.strDispPassword != strPassword)
                    {
                        subInputPassword();
                        return;
                    }
                }
                //管理者機能は管理者モードのみ
                if (!objEnvironments.flgAdmin &&
                    (objEnvironments.strFuncName == clsCommon.glbFuncUpload ||
                     objEnvironments.strFuncName == clsCommon.glbFuncDel ||
                     objEnvironments.strFuncName == clsCommon.glbFuncDelCheck ||
                     objEnvironments.strFuncName == clsCommon.glbFuncMkdir))
                {
                    // Upload, delete, delete-confirm and folder creation are refused unless
                    // flgAdmin is already set when the request arrives here.
                    subErrorPage("　管理者モードではありません。");
                    return;
                }

                //Download機能は別処理
                if (objEnvironments.strFuncName == clsCommon.glbFuncDownload)
                {
                    // Download bypasses the header/footer path because subDownload writes its own
                    // response headers and then raw bytes; an HTML header in front would end up
                    // inside the downloaded data.
                    subDownload();
                }
                else
                {
                    //画面ヘッダ編集
                    subHtmlHeader();

                    //機能の振り分け
                    string strFuncName = objEnvironments.strFuncName;
                    // After a correct password is posted from the password form, the request is
                    // treated as a plain listing.
                    if (strFuncName == clsCommon.glbFuncPassword)
                    {
                        strFuncName = clsCommon.glbFuncDisp;
                    }

                    // These are separate ifs, not else-ifs. Only the Admin block changes
                    // strFuncName, and it sits above the Disp block, so a successful admin login
                    // falls through into the listing.
                    if (strFuncName == clsCommon.glbFuncUpload)
                    {
                        //UPLOAD
                        subUploadfile();
                    }
                    if (strFuncName == clsCommon.glbFuncSearch)
                    {
                        //検索
                        subSearch();
                    }
                    if (strFuncName == clsCommon.glbFuncDel)
                    {
                        //削除
                        subDelete();
                        // subDelete renders nothing on success, so the folder is listed here;
                        // strCurrentDir is the parent folder that the confirmation form posted.
                        subDispFileList("");
                    }
                    if (strFuncName == clsCommon.glbFuncDelCheck)
                    {
                        //削除
                        subDeleteCheck();
                        // subDeleteCheck has reset strCurrentDir to the parent, so this lists the
                        // containing folder under the confirmation box.
                        subDispFileList("");
                    }
                    if (strFuncName == clsCommon.glbFuncMkdir)
                    {
                        //フォルダ作成
                        subMakeFolder();
                        // The listing shows strCurrentDir, not the posted path where the folder
                        // was created.
                        subDispFileList("");
                    }
                    // subAdmin clears and then sets flgAdmin from the posted password. The listing
                    // follows only for an admin or when no display password is set; a failed login
                    // on a protected site shows just the error, since Admin is not in the
                    // password-gated list above.
                    if (strFuncName == clsCommon.glbFuncAdmin)
                    {
                        //管理者モード
                        subAdmin();
                        //ロックされたフォルダは管理者以外に表示しない
                        if (objEnvironments.flgAdmin || objEnvironments.strDispPassword.Length == 0)
                            strFuncName = clsCommon.glbFuncDisp;
                    }
                    if (strFuncName == clsCommon.glbFuncDisp)
                    {
                        //ファイル一覧表示
                        subDispFileList("");
                    }
                    //画面フッター編集
                    subHtmlFooter();
                }
            }
        }

        //*****************************************************
        //* 試用版チェック
        //*****************************************************
        bool funcCheckTrial()
        {
            // Access is allowed while the configured limit is at or after the current local time.
            // DateTime.Parse throws FormatException on a string it cannot read, and a date with no
            // time parses as midnight, so such a limit ends access at the start of that day.
            DateTime dtNow = DateTime.Now;
            DateTime dtLimit = DateTime.Parse(clsCommon.strTrialLimit);
            if (dtLimit >= dtNow)
            {
                return true;
            }
            else
            {
                //正しくない場合
                string strImage = clsCommon.glbImageFolder + "/a_btn152.gif";
                string strErr = "試用頂きありがとうございます、試用期間が終わりましたので製品版をお買い上げ願います";

                StringBuilder sbBuffer = new StringBuilder();
                sbBuffer.Append("<table class=\"ErrTable\" align=\"center\">\n");
                sbBuffer.Append("<tr align=\"center\">\n");
                sbBuffer.Append("<td class=\"warning\"><img src=\"" + strImage + "\" width=\"30\" height=\"30\">&nbsp&nbsp" + strErr + "</td>\n");
                sbBuffer.Append("</tr></table>\n<br>\n");
                // Writes a complete page (header, message, footer) itself, so the caller must
                // write nothing more after a false return.
                subHtmlHeader();
                clsCommon.printf(sbBuffer.ToString());
                subHtmlFooter();
                return false;
            }
        }
        //*****************************************************
        //* UPLOAD
        //*****************************************************
        void subUploadfile()
        {
            // The multipart field fname supplies the target name and objPart.bFileData the
            // content; the file is saved into strCurrentDir.
            string strFname = objEnvironments.funcGetPostValues("fname");
            if (strFname.Length == 0)
            {
                subError("　ファイルが選択されていません。");
            }
            else if (isInvalidFileName(strFname))
            {
                //不正文字のチェック
                subError("　ファイル名[" + HttpUtility.HtmlEncode(strFname) + "]が不正です。");
            }
            else
            {
                //ファイルが存在する場合はエラーとする
                string strSaveFile = objEnvironments.strCurrentDir + "/" + strFname;
                // Existing files are never overwritten: uploading a.txt where a.txt already exists
                // shows the error and writes nothing, so the admin must delete first.
                if (File.Exists(strSaveFile))
                {
                    subError("　ファイルが存在します、ファイルを削除してからアップロードしてください。");
                }
                else
                {
                    // FileMode.Create makes the file; when no file data arrived (bFileData null)
                    // the result is a zero-byte file.
                    System.IO.Stream strmWriter = new FileStream(strSaveFile, FileMode.Create, FileAccess.Write);
                    if (objEnvironments.objPart.bFileData != null)
                        strmWriter.Write(objEnvironments.objPart.bFileData, 0, objEnvironments.objPart.bFileData.Length);
                    strmWriter.Close();
                }
            }
            // The listing runs on every outcome so errors appear above the folder contents;
            // subExecute does not list again for Upload.
            subDispFileList("");
        }
        //*****************************************************
        //* 検索
        //*****************************************************
        void subSearch()
        {
            // An empty condition shows an error plus the normal listing; any other value switches
            // subDispFileList into search-result mode with that condition.
            string strCondition = objEnvironments.funcGetPostValues("condition");
            if (strCondition.Length == 0)
            {
                subError("　検索条件が未入力です。<br><br>");
                subDispFileList("");
            }
            else
            {
                subDispFileList(strCondition);
            }
        }
        //*****************************************************
        //* 削除
        //*****************************************************
        void subDelete()
        {
            //キャンセルの場合は何もしない
            string strSelect = objEnvironments.funcGetPostValues("select");
            // The form from subConfirm posts to Del with strCurrentDir already set to the parent
            // folder and the item's own name in filename, so joining them rebuilds the target:
            // directory /data/a with filename b.txt gives /data/a/b.txt.
            string strFileName = objEnvironments.funcGetPostValues("filename");
            string strFullName = objEnvironments.strCurrentDir + "/" + strFileName;
            // An empty name, one containing a separator, or exactly '.' or '..' is refused before
            // any file system call.
            if (strFileName.Length == 0 || isInvalidFileName(strFileName))
            {
                subError("　ファイル名[" + HttpUtility.HtmlEncode(strFileName) + "]が不正です。");
                return;
            }

            bool flgDirectory = false;
            // The attributes decide whether Directory.Delete or File.Delete is used.
            FileAttributes fa = File.GetAttributes(strFullName);
            if ((fa & FileAttributes.Directory) == FileAttributes.Directory)
            {
                flgDirectory = true;
            }
            //削除
            if (strSelect == "Yes")
            {
                // Only the Yes button deletes; No, and the OK button of the non-empty-folder
                // notice, post other values and fall through with nothing removed.
                if (flgDirectory)
                {
                    try
                    {
                        // Directory.Delete without the recursive flag throws IOException on a
                        // folder that still holds entries; the message is shown HTML-encoded.
                        Directory.Delete(strFullName);
                    }
                    catch (Exception ex)
                    {
                        subError("　フォルダ[" + HttpUtility.HtmlEncode(strFileName) + "]の削除に失敗しました。<BR>[" + HttpUtility.HtmlEncode(ex.Message) + "]");
                    }
                }
                else
                {
                    try
                    {
                        // File.Delete failures, such as a read-only or locked file, are reported
                        // the same way with the exception message.
                        File.Delete(strFullName);
                    }
                    catch (Exception ex)
                    {
                        subError("　ファイル[" + HttpUtility.HtmlEncode(strFileName) + "]の削除に失敗しました。<BR>[" + HttpUtility.HtmlEncode(ex.Message) + "]");
                    }
                }
            }

            //表示はメインでやる
        }
        //*****************************************************
        //* 削除確認
        //*****************************************************
        void subDeleteCheck()
        {
            string strMessage = "";
            // Here strCurrentDir is the item itself, because funcMakeFolderList and funcMakeFile
            // pass the item's full name as the directory in their DelCheck links. It is set to the
            // parent at the end, so the listing that subExecute runs next shows the containing
            // folder.
            string strPath = objEnvironments.strCurrentDir;

            string strFileName = Path.GetFileName(strPath);
            string strNewPath = Path.GetDirectoryName(strPath);
            // The confirmation form targets Del with the parent as directory, while subConfirm
            // carries only the leaf name; for /data/a/b.txt that leaf is b.txt, and subDelete
            // joins the two back together.
            string strLink = funcMakeLink(clsCommon.glbFuncDel, strNewPath);

            FileAttributes fa = File.GetAttributes(strPath);
            if ((fa & FileAttributes.Directory) == FileAttributes.Directory)
            {
                // Only files are counted: a folder holding files gets an OK-only notice (intOkNg
                // 0), and any other folder or a file gets Yes/No.
                string [] strFiles = Directory.GetFiles(strPath);
                if (strFiles.Length > 0)
                {
                    strMessage = "　フォルダ[" + strFileName + "]にファイルが存在するので削除できません。<BR><BR>";
                    subConfirm(strMessage, strLink, strFileName, 0);
                }
                else
                {
                    strMessage = "　フォルダ[" + strFileName + "]を削除しますか？<BR><BR>";
                    subConfirm(strMessage, strLink, strFileName, 1);
                }
            }
            else
            {
                strMessage = "　ファイル[" + strFileName + "]を削除しますか？<BR><BR>";
                subConfirm(strMessage, strLink, strFileName, 1);
            }

            //一覧は親フォルダを表示するため、元に戻す
            objEnvironments.strCurrentDir = strNewPath;
        }
        //*****************************************************
        //* 新規フォルダ作成
        //*****************************************************
        void subMakeFolder()
        {
            // fname is the new folder's name and path is the scrambled current directory from the
            // admin form's hidden field; both are trimmed, so surrounding spaces never become part
            // of the name.
            string strFname = objEnvironments.funcGetPostValues("fname").Trim();
            string strPath = objEnvironments.funcGetPostValues("path").Trim();
            // A posted path that funcIsUnderRoot rejects is silently replaced by strCurrentDir.
            if (!objEnvironments.funcIsUnderRoot(strPath)) strPath = objEnvironments.strCurrentDir;   //MENUのフォルダ外には作らない
            string strNewPath = strPath + "/" + strFname;
            bool flgErr = false;

            // Checks run in order: empty, already exists, invalid characters. The first failure
            // shows its message and blocks creation.
            if (strFname.Length == 0)
            {
                subError("　フォルダ名が入力されていません。");
                flgErr = true;
            }
            else
            {
                if (Directory.Exists(strNewPath))
                {
                    subError("　フォルダ[" + HttpUtility.HtmlEncode(strFname) + "]は既に存在します。");
                    flgErr = true;
                }
                else
                {
                    //不正文字のチェック
                    char[] chRtn = Path.GetInvalidFileNameChars();
                    if (strFname.IndexOfAny(chRtn) >= 0)
                    {
                        subError("　フォルダ名[" + HttpUtility.HtmlEncode(strFname) + "]が不正です。");
                        flgErr = true;
                    }
                }     
            }

            //フォルダ新規作成
            if (!flgErr)
            {
                try
                {
                    // CreateDirectory also creates missing parents and does not throw if the
                    // folder appeared after the Exists check; other failures are shown with the
                    // exception message.
                    Directory.CreateDirectory(strNewPath);
                }
                catch (Exception ex)
                {
                    subError("　エラーが発生しました[" + HttpUtility.HtmlEncode(ex.Message) + "]。");
                    flgErr = true;
                }
            }
        }

        //*****************************************************
        //* パスワード入力
        //*****************************************************
        void subInputPassword()
        {
            // Writes a complete page of its own, so subExecute returns right after calling it.
            StringBuilder sbBuffer = new StringBuilder();

            subHtmlHeader();
            string strTitle = objEnvironments.funcGetValues(clsCommon.glbTitle);
            string strMessage = HttpUtility.HtmlEncode(strTitle) + "のコンテンツはパスワードで保護されています。";
            string strImage = clsCommon.glbImageFolder + "/warning.gif";
            //ダウンロード・検索はパスワード入力後にそのまま実行
            string strFunc = objEnvironments.strFuncName == clsCommon.glbFuncDisp ? clsCommon.glbFuncPassword : objEnvironments.strFuncName;
            // A Disp request is re-posted as Password, which subExecute maps back to Disp. Search,
            // Download and Password keep their own function, so the original action runs as soon
            // as the right password arrives; the hidden condition field keeps a pending search, so
            // a Search for abc resumes with condition abc.
            string strLink = funcMakeLink(strFunc, objEnvironments.strCurrentDir);
            sbBuffer.Append("<table class=\"ErrTable\" align=\"center\">\n");
            sbBuffer.Append("<tr><td>\n");
            sbBuffer.Append("<form action=\"" + strLink + "\" method=\"post\">\n");
            sbBuffer.Append("<input type=\"hidden\" name=\"condition\" value=\"" + HttpUtility.HtmlEncode(objEnvironments.funcGetPostValues("condition")) + "\">\n");
            sbBuffer.Append("<tr><td align=\"center\" class=\"warning\"><img src=\"" + strImage + "\" width=\"30\" height=\"30\">&nbsp;&nbsp;" + strMessage + "</td></tr>\n");
            sbBuffer.Append("<tr><td align=\"center\"><label for=\"pw\"><b>パスワード：</b></label><input type=\"password\" name=\"password\" id=\"pw\" size=\"20\">\n");
            sbBuffer.Append("&nbsp;&nbsp;<button type=\"submit\" name=\"submit\" value=\"送信\"><font color=\"#006600\"><b>送&nbsp;信</b></font>\n");
            sbBuffer.Append("</td></tr>\n");
            sbBuffer.Append("</form></td></tr></table>\n");

            clsCommon.printf(sbBuffer.ToString());
            subHtmlFooter();
        }
        //*****************************************************
        //* ダウンロード
        //*****************************************************
        void subDownload()
        {
            // For Download, strCurrentDir holds the file's full path, because funcMakeFile and
            // funcMakeSearchFile pass strFullName as the directory, so its last segment is the
            // file name.
            string strPath = objEnvironments.strCurrentDir;
            string strFileName = Path.GetFileName(strPath);

            //パスワードファイルは管理者のみ
            string strCmpFile = strFileName.ToLower();
            // The two password files are refused to non-admins with the same message as a missing
            // file; the name is lowercased first, so it matches only lowercase constants.
            if (!File.Exists(strPath) ||
                (!objEnvironments.flgAdmin && (strCmpFile == clsCommon.glbFilePassAdmin || strCmpFile == clsCommon.glbFilePassView)))
            {
                subErrorPage("ファイルがありません[" + HttpUtility.HtmlEncode(strPath) + "]");
            }
            else
            {
                // レスポンス・ヘッダにファイル名情報追加
                clsCommon.printf("Content-type: application/octet-stream");
                clsCommon.printf("Content-Disposition: attachment; filename=" + strFileName + "\n");

                // ダウンロードするファイル付け
                byte[] contents = new byte[2048];

                // Copies in 2048-byte chunks until Read returns 0 at end of file; each Write sends
                // just the len bytes read, so a 5000-byte file goes out as 2048, 2048 and 904.
                BinaryReader infile = new BinaryReader(File.Open(strPath, FileMode.Open, FileAccess.Read, FileShare.Read));
                // The body goes straight to standard output, not through clsCommon.printf, as the
                // process's response body.
                BinaryWriter outstream = new BinaryWriter(Console.OpenStandardOutput());

                while (true)
                {
                    // 出力ファイルから読込
                    int len = infile.Read(contents, 0, contents.Length);
                    if (len == 0)
                    {
                        break;
                    }
                    // ファイルをブラウザへ送信
                    outstream.Write(contents, 0, len);
                }
                infile.Close();
                outstream.Close();
            }
        }
        //*****************************************************
        //* 管理者モード
        //*****************************************************
        void subAdmin()
        {
            // flgAdmin is cleared first, so admin state carried in from the request is dropped
            // unless this post holds the right password.
            objEnvironments.flgAdmin = false;

            string strPassword = objEnvironments.funcGetPostValues(clsCommon.glbFuncPassword);
            if (strPassword.Length == 0)
            {
                subError("パスワードが未入力です<BR>");
            }
            else
            {
                // Exact, case-sensitive match against strAdminPassword; both failure cases leave
                // flgAdmin false and print the message inside the page already started.
                if (strPassword != objEnvironments.strAdminPassword)
                {
                    subError("パスワードが間違っています<BR>");
                }
                else
                {
                    objEnvironments.flgAdmin = true;
                }
            }
        }

        //*****************************************************
        //* 情報表示
        //*****************************************************
        void subDispFileList(string strParam)
        {
            string strLink = "";

            //<body>フォルダの画面作成
            StringBuilder sbBuffer = new StringBuilder();
            // The body is emitted in fixed order: title row with optional admin login and clock,
            // breadcrumb, admin forms, news, search box, then the listing. An empty strParam lists
            // the folder contents; any other value is used as the search condition.
            sbBuffer.Append("<body>\n");
            sbBuffer.Append("<table class=\"table\" align=\"center\">\n");

            //TITLE/現在時刻表示
            sbBuffer.Append("<tr>\n");
            sbBuffer.Append("<table class=\"table4\" align=\"center\">\n");

            //Title
            strLink = HttpUtility.HtmlEncode(objEnvironments.funcGetValues(clsCommon.glbTitle));
            sbBuffer.Append("<tr><td width=\"1%\"></td><td class=\"title\" width=\"45%\">" + strLink + "</td>\n");

            //管理者モードの場合はカラム追加
            if (objEnvironments.strAdminPassword.Length > 0)
            {
                // The admin login box appears only when an admin password is configured; its form
                // posts to Admin for the current folder.
                strLink = funcMakeLink(clsCommon.glbFuncAdmin, objEnvironments.strCurrentDir);
                sbBuffer.Append("<form action=\"" + strLink + "\" method=\"post\">\n");
                sbBuffer.Append("<td align=\"right\" width=\"12%\"><font color=\"#CCCC00\"><b>パスワード</b></font></td>\n");
                sbBuffer.Append("<td align=\"left\"  width=\"12%\"><input type=\"password\" name=\"password\" size=\"15\"></td>\n");
                sbBuffer.Append("<td align=\"center\"  width=\"10%\">\n");
                sbBuffer.Append("<button type=\"submit\" name=\"submit\" value=\"管理者\"><font color=\"#006600\"><b>管理者</b></font>\n");
                sbBuffer.Append("</td></form>\n");
            }

            //現在時刻表示
            strLink = clsCommon.funcConvertDate();
            sbBuffer.Append("<td class=\"time\" align=\"right\" width=\"19%\"><i>" + strLink + "</i></td><td width=\"1%\"></td></tr>\n");
            sbBuffer.Append("</table></tr>\n");

            //フォルダ履歴
            sbBuffer.Append("<tr>");
            strLink = funcFolderHistory();
            sbBuffer.Append(strLink);

            //管理者モードの場合はファイル、フォルダ作成画面を表示
            if (objEnvironments.flgAdmin)
            {
                // Uses flgAdmin as set earlier in this request, including a login just made by
                // subAdmin.
                strLink = funcAdminMode();
                sbBuffer.Append(strLink);
            }

            //ニュース表示
            strLink = funcNews();
            sbBuffer.Append(strLink);

            //検索画面表示
            strLink = funcSearch();
            sbBuffer.Append(strLink);

            //フォルダファイル一覧
            if (strParam.Length == 0)
            {
                sbBuffer.Append(funcFolderFileList());
            }
            else
            {
                sbBuffer.Append(funcSearchResultList(strParam));
            }

            sbBuffer.Append("</tr></table></body>\n");

            //画面へ表示
            clsCommon.printf(sbBuffer.ToString());
        }

        string funcSearchResultList(string strParam)
        {
            // clsListFile built with the condition supplies the matches. Folders are listed before
            // files, and both go through isDispFile, so non-admins never see the control files.
            clsListFile objFileList = new clsListFile(objEnvironments, strParam);

            StringBuilder sbBuffer = new StringBuilder();
            sbBuffer.Append("<table class=\"table\" frame=\"below\" rules=\"rows\" align=\"center\" cellspacing=\"1\" cellpadding=\"1\">\n");
            sbBuffer.Append("<tr class=\"midashi0\">\n");
            // The name cell spans the folder and file widths so search rows share a single name
            // column.
            int intWidth = clsCommon.glbWidthFolder + clsCommon.glbWidthFile;

            sbBuffer.Append("<td width=\"1%\"></td>\n");
            sbBuffer.Append("<td class=\"midashi1\" colspan=\"2\" width=" + intWidth + "><font color=\"#FFFFFF\">名前</font></td>\n");
            sbBuffer.Append("<td class=\"midashi1\"><font color=\"#FFFFFF\">日付</font></td>\n");
            sbBuffer.Append("</tr>\n");
            StringBuilder sbLine;
            foreach (clsListFile.clsItem objFileItem in objFileList.arrayFolderList)
            {
                if (isDispFile(objFileItem))
                {
                    sbLine = funcMakeSearchFile(objFileItem);
                    sbBuffer.Append(sbLine);
                }
            }
            foreach (clsListFile.clsItem objFileItem in objFileList.arrayFileList)
            {
                if (isDispFile(objFileItem))
                {
                    sbLine = funcMakeSearchFile(objFileItem);
                    sbBuffer.Append(sbLine);
                }
            }
            sbBuffer.Append("</table>\n");
            return sbBuffer.ToString();
        }

        StringBuilder funcMakeSearchFile(clsListFile.clsItem objFileItem)
        {
            string strMessage = "";
            string strImage = "";
            StringBuilder sbBuffer = new StringBuilder();
            sbBuffer.Append("<tr class=\"data\">\n");
            sbBuffer.Append("<td width=\"1%\"></td>\n");
            // strAttr "D" marks a folder, which links to Disp for that folder; anything else is a
            // file linked to Download by its full path.
            if (objFileItem.strAttr == "D")
            {
                strMessage = funcMakeLink(clsCommon.glbFuncDisp, objFileItem.strFullName);
                strImage = clsCommon.glbImageFolder + "/folder_01.gif";

                string strName = objFileItem.strFileName;
                // Names are stored without their extension, so it is added back: an item named a
                // with extension b shows as a.b.
                if (objFileItem.strExtension.Length > 0)
                    strName = strName + "." + objFileItem.strExtension;

                sbBuffer.Append("<td class=\"Icon\" width=\"5%\"><a href=\"" + strMessage + "\">\n<img src=\"" + strImage + "\" border=\"0\"></a></td>");
                sbBuffer.Append("<td class=\"TextData\">" + strName + "</td>\n");
            }
            else
            {
                strMessage = funcMakeLink(clsCommon.glbFuncDownload, objFileItem.strFullName);
                // The icon image is chosen by clsCommon.funcFileExtensionGif from the extension.
                strImage = clsCommon.glbImageFolder + "/" + clsCommon.funcFileExtensionGif(objFileItem.strExtension);
                sbBuffer.Append("<td class=\"Icon\" width=\"5%\"><a href=\"" + strMessage + "\">\n<img src=\"" + strImage + "\" border=\"0\"></a></td>");
                // Control files reach here only for admins, given isDispFile, and are shown in
                // red.
                if (isControlFile(objFileItem))
                {
                    sbBuffer.Append("<td class=\"TextData\"><font color=\"#FF0000\">" + objFileItem.strFileName + "</font></tf>\n");
                }
                else
                {
                    sbBuffer.Append("<td class=\"TextData\">" + objFileItem.strFileName + "</td>\n");
                }
            }
            sbBuffer.Append("<td class=\"NumData\">" + clsCommon.funcConvertDate(objFileItem.dtUpdate) + "</td>\n");
            sbBuffer.Append("</tr>\n");
            return sbBuffer;
        }

        string funcFolderFileList()
        {
            // One clsListFile read of the current folder feeds both columns: folders on the left,
            // files on the right.
            clsListFile objFileList = new clsListFile(objEnvironments);
            //表示用
            StringBuilder sbBuffer = new StringBuilder();
            sbBuffer.Append("<table class=\"table\" frame=\"below\" rules=\"rows\" align=\"center\" cellspacing=\"1\" cellpadding=\"0\">\n");
            sbBuffer.Append("<tr><td valign=\"top\">");
            sbBuffer.Append(funcMakeFolderList(objFileList));
            sbBuffer.Append("</td><td valign=\"top\">");
            sbBuffer.Append(funcMakeFileList(objFileList));
            sbBuffer.Append("</td></tr>\n");
            sbBuffer.Append("</table>\n");
            return sbBuffer.ToString();
        }

        string funcMakeFolderList(clsListFile objFileList)
        {
            string strLink = "";
            string strImage = "";
            StringBuilder sbBuffer = new StringBuilder();
            sbBuffer.Append("<table frame=\"below\" rules=\"rows\" align=\"center\" cellspacing=\"1\" cellpadding=\"1\">\n");
            sbBuffer.Append("<tr class=\"midashi0\">\n");

            sbBuffer.Append("<td class=\"midashi1\" colspan=\"3\" width=\"" + clsCommon.glbWidthFolder + "\"><font color=\"#FFFFFF\">フォルダ</font></td>\n");
            sbBuffer.Append("</tr>");

            // Folders are listed without the isDispFile filter; admins get a delete icon linking
            // to DelCheck for each folder.
            foreach (clsListFile.clsItem objFileItem in objFileList.arrayFolderList)
            {
                sbBuffer.Append("<tr class=\"data\">\n");
                if (objEnvironments.flgAdmin)
                {
                    strLink = funcMakeLink(clsCommon.glbFuncDelCheck, objFileItem.strFullName);
                    strImage = clsCommon.glbImageFolder + "/" + clsCommon.glbDelGif;
                    sbBuffer.Append("<td width=\"5%\"><a href=\"" + strLink + "\">\n<img src=\"" + strImage + "\" border=\"0\"></a></td>\n");
                }
                else
                {
                    sbBuffer.Append("<td width=\"1%\"></td>\n");
                }

                strLink = funcMakeLink(clsCommon.glbFuncDisp, objFileItem.strFullName);
                strImage = clsCommon.glbImageFolder + "/folder_01.gif";
                string strName = objFileItem.strFileName;
                if (objFileItem.strExtension.Length > 0)
                    strName = strName + "." + objFileItem.strExtension;

                sbBuffer.Append("<td class=\"Icon\" width=\"5%\"><a href=\"" + strLink + "\">\n<img src=\"" + strImage + "\" border=\"0\"></a></td>");
                sbBuffer.Append("<td class=\"TextData\">" + strName + "</td>\n");
                sbBuffer.Append("</tr>\n");
            }
            sbBuffer.Append("</table>\n");
            return sbBuffer.ToString();
        }

        string funcMakeFileList(clsListFile objFileList)
        {
            string strLink = "";
            //ファイル表示
            StringBuilder sbBuffer = new StringBuilder();
            //幅調整
            strLink = (clsCommon.glbWidthFile + clsCommon.glbWidthDate).ToString();
            // The table width is the file and date column widths added together.
            sbBuffer.Append("<table width=\"" + strLink + "\" frame=\"below\" rules=\"rows\" align=\"center\" cellspacing=\"1\" cellpadding=\"1\">\n");
            sbBuffer.Append("<tr class=\"midashi0\">\n");
            //Link専用
            string strPath = objEnvironments.strCurrentDir;
            // Header links use glbSortName and glbSortDate as the function; funcMakeLink turns
            // those into Disp plus sort parameters that flip the order when that column is already
            // ascending.
            string strLink0 = funcMakeLink(clsCommon.glbSortName, strPath);
            string strSort = "";
            // Only the active sort column gets an arrow and sorts the list: ascending
            // (glbSortSeqA) shows ↓ and sorts with true, otherwise ↑ with false. When strSortItem
            // matches neither column, files keep the order clsListFile produced.
            if (objEnvironments.strSortItem == clsCommon.glbSortName)
            {
                //降順か昇順かをみて、矢印の制御
                if (objEnvironments.strSortSeq == clsCommon.glbSortSeqA)
                {
                    strSort = "↓";
                    objFileList.subFileSort(true, clsCommon.glbSortName);
                }
                else
                {
                    strSort = "↑";
                    objFileList.subFileSort(false, clsCommon.glbSortName);
                }
            }
            sbBuffer.Append("<td class=\"midashi1\" colspan=\"3\" width=\"" + clsCommon.glbWidthFile + "\"><a href=\"" + strLink0 + "\"><font color=\"#FFFFFF\">名前" + strSort + "</font></a></td>\n");

            strSort= "";
            string strLink2 = funcMakeLink(clsCommon.glbSortDate, strPath);
            if (objEnvironments.strSortItem == clsCommon.glbSortDate)
            {
                //降順か昇順かをみて、矢印の制御
                if (objEnvironments.strSortSeq == clsCommon.glbSortSeqA)
                {
                    strSort = "↓";
                    objFileList.subFileSort(true, clsCommon.glbSortDate);
                }
                else
                {
                    strSort = "↑";
                    objFileList.subFileSort(false, clsCommon.glbSortDate);
                }
            }
            sbBuffer.Append("<td class=\"midashi1\" colspan=\"3\" width=\"" + clsCommon.glbWidthDate + "\"><a href=\"" + strLink2 + "\"><font color=\"#FFFFFF\">日付" + strSort + "</font></a></td>\n");
            sbBuffer.Append("</tr>\n");
            StringBuilder sbLine;
            // Rows are built after sorting so they come out in the chosen order; isDispFile hides
            // control files from non-admins.
            foreach (clsListFile.clsItem objFileItem in objFileList.arrayFileList)
            {
                if (isDispFile(objFileItem))
                {
                    sbLine = funcMakeFile(objFileItem);
                    sbBuffer.Append(sbLine);
                }
            }
            sbBuffer.Append("</table>\n");
            return sbBuffer.ToString();
        }

        StringBuilder funcMakeFile(clsListFile.clsItem objFileItem)
        {
            string strLink = "";
            string strImage = "";
            StringBuilder sbBuffer = new StringBuilder();
            sbBuffer.Append("<tr class=\"data\">\n");
            // Admins get a delete icon per file linking to DelCheck with the file's full path.
            if (objEnvironments.flgAdmin)
            {
                strLink = funcMakeLink(clsCommon.glbFuncDelCheck, objFileItem.strFullName);
                strImage = clsCommon.glbImageFolder + "/" + clsCommon.glbDelGif;
                sbBuffer.Append("<td width=\"5%\"><a href=" + strLink + ">\n<img src=\"" + strImage + "\" border=\"0\"></a></td>\n");
            }
            else
            {
                sbBuffer.Append("<td width=\"1%\"></td>\n");
            }
            // The icon links to Download with the file's full path as the directory, which
            // subDownload reads back from strCurrentDir.
            strLink = funcMakeLink(clsCommon.glbFuncDownload, objFileItem.strFullName);
            strImage = clsCommon.glbImageFolder + "/" + clsCommon.funcFileExtensionGif(objFileItem.strExtension);
            sbBuffer.Append("<td class=\"Icon\" width=\"5%\"><a href=\"" + strLink + "\">\n<img src=\"" + strImage + "\" border=\"0\"></a></td>");

            // Control files reach here only for admins and are shown in red.
            if (isControlFile(objFileItem))
            {
                sbBuffer.Append("<td class=\"TextData\" ><font color=\"#FF0000\">" + objFileItem.strFileName + "</font></tf>\n");
            }
            else
            {
                sbBuffer.Append("<td class=\"TextData\" >" + objFileItem.strFileName + "</td>\n");
            }
            sbBuffer.Append("<td class=\"NumData\" >" + clsCommon.funcConvertDate(objFileItem.dtUpdate) + "</td>\n");

            sbBuffer.Append("</tr>\n");
            return sbBuffer;
        }

        //画面表示対象
        bool isDispFile(clsListFile.clsItem objFileItem)
        {
            // Admins see every item; others see everything except the four control files matched
            // by isControlFile.
            if (objEnvironments.flgAdmin)
            {
                //管理者モードなら表示
                return true;
            }
            else if (isControlFile(objFileItem))
            {
                return false;
            }
            return true;
        }

        //ファイル名の不正文字チェック
        bool isInvalidFileName(string strName)
        {
            // True when the name contains any character from Path.GetInvalidFileNameChars, which
            // includes '/' on every platform, or is exactly '.' or '..'. For example a/b.txt and
            // .. are rejected, while b.txt passes.
            return strName.IndexOfAny(Path.GetInvalidFileNameChars()) >= 0 || strName == "." || strName == "..";
        }

        bool isControlFile(clsListFile.clsItem objFileItem)
        {
            // Rebuilds name.extension, lowercases it and compares it with the news, contents and
            // two password file names; a stored name Readme with extension TXT becomes readme.txt
            // before comparing.
            string strCmpFile = objFileItem.strFileName;
            if (objFileItem.strExtension.Length > 0)
            {
                strCmpFile = strCmpFile + "." + objFileItem.strExtension;
            }
            strCmpFile = strCmpFile.ToLower();
            if (strCmpFile == clsCommon.glbFileNews ||
                strCmpFile == clsCommon.glbFileContents ||
                strCmpFile == clsCommon.glbFilePassAdmin ||
                strCmpFile == clsCommon.glbFilePassView)
            {
                return true;
            }
            return false;
        }

        //フォルダ履歴(Topボタン等)
        string funcFolderHistory()
        {
            string strMessage = "";
            StringBuilder sbBuffer = new StringBuilder();
            sbBuffer.Append("<table class=\"table3\" align=\"center\">\n");
            sbBuffer.Append("<tr><td align=\"left\">\n");

            // The Top link always points at strRootDir; every link here carries glbPositionUp.
            string strHistory = objEnvironments.strRootDir;
            strMessage = funcMakeLink(clsCommon.glbFuncDisp, strHistory, clsCommon.glbPositionUp);
            sbBuffer.Append("<a href=\"" + strMessage + "\">トップ</a>\n");

            // Takes the part of strCurrentDir after strRootDir, so strCurrentDir must start with
            // the root; Substring throws ArgumentOutOfRangeException if it is shorter.
            string strCurrentPath = objEnvironments.strCurrentDir.Substring(objEnvironments.strRootDir.Length);

            // Splits on both separators, skips empty pieces and adds one link per folder,
            // rebuilding the path with '/'. For root /data and current /data/a/b, the remainder
            // /a/b yields "", a and b, giving links to /data/a and /data/a/b.
            string[] strPath = strCurrentPath.Split(new char[] { '\\', '/' });
            foreach (string strFolderName in strPath)
            {
                if (strFolderName.Length > 0)
                {
                    sbBuffer.Append("  &gt  ");
                    strHistory = strHistory + "/" + strFolderName;
                    strMessage = funcMakeLink(clsCommon.glbFuncDisp, strHistory, clsCommon.glbPositionUp);
                    sbBuffer.Append("<a href=\"" + strMessage + "\">" + strFolderName + "</a>\n");
                }
            }
            sbBuffer.Append("</td></tr></table>\n");
            return sbBuffer.ToString();
        }

        string funcAdminMode()
        {
            string strMessage = "";
            StringBuilder sbBuffer = new StringBuilder();

            string strPath = objEnvironments.strCurrentDir;
            // The folder form posts fname plus this scrambled current path as the hidden path
            // field, which subMakeFolder checks with funcIsUnderRoot.
            string strBufPath = clsCommon.funcScramble(strPath);

            sbBuffer.Append("<table class=\"table2\" align=\"center\">\n");

            //フォルダ作成
            strMessage = funcMakeLink(clsCommon.glbFuncMkdir, strPath);
            sbBuffer.Append("<tr class=\"inp\"><td width=3% valign=\"middle\"></td>\n");
            sbBuffer.Append("<td width=20% valign=\"middle\"><font color=\"#696969\">新規フォルダ</font></td>\n");
            sbBuffer.Append("<form action=\"" + strMessage + "\" method=\"post\">\n");
            sbBuffer.Append("<td width=\"45%\" valign=\"middle\">\n");
            sbBuffer.Append("<input type=\"text\" name=\"fname\" size=\"50\">\n");
            sbBuffer.Append("<input type=\"hidden\" name=\"path\" value=\"" + strBufPath + "\">\n");
            sbBuffer.Append("</td>\n");
            sbBuffer.Append("<td width=\"32%\" align=\"left\">\n");
            sbBuffer.Append("<button type=\"submit\" name=\"submit\" value=\"登録\"><font color=\"#FF0000\"><b>登録</b></font>\n");
            sbBuffer.Append("</td></form></tr>\n");

            //ファイルアップロード
            strMessage = funcMakeLink(clsCommon.glbFuncUpload, strPath);
            sbBuffer.Append("<tr class=\"inp\"><td width=\"3%\" valign=\"middle\"></td>\n");
            sbBuffer.Append("<td width=\"20%\" valign=\"middle\"><font color=\"#696969\">アップロードファイル</font></td>\n");
            // Upload uses multipart encoding so the file arrives in objPart; its input is also
            // named fname, which subUploadfile reads as the save name.
            sbBuffer.Append("<form action=\"" + strMessage + "\" enctype=\"multipart/form-data\" method=\"post\">\n");
            sbBuffer.Append("<td width=\"45%\" valign=\"middle\">\n");
            sbBuffer.Append("<input type=\"file\" name=\"fname\" size=\"50\">\n");
            sbBuffer.Append("</td>\n");
            sbBuffer.Append("<td width=\"32%\" align=\"left\">\n");
            sbBuffer.Append("<button type=\"submit\" name=\"submit\" value=\"送信\"><font color=\"#FF0000\"><b>送信</b></font>\n");
            sbBuffer.Append("</td></form></tr>\n");
            sbBuffer.Append("</table>\n");
            return sbBuffer.ToString();
        }

        string funcNews()
        {
            StringBuilder sbMessage = new StringBuilder();
            // Reads the news file in the current folder through clsCommon.funcGetNews and inserts
            // its text as returned.
            string strNews = objEnvironments.strCurrentDir + "/" + clsCommon.glbFileNews;
            string strMessage = clsCommon.funcGetNews(strNews);

            sbMessage.Append("<table class=\"table3\" align=\"center\" height=\"50\"><tr>\n");
            sbMessage.Append("<td valign=\"top\"><font color=\"#006633\">" + strMessage + "</font></td></tr></table>\n");
            return sbMessage.ToString();
        }

        string funcSearch()
        {
            string strMessage = "";
            StringBuilder sbMessage = new StringBuilder();

            string strPath = objEnvironments.strCurrentDir;

            sbMessage.Append("<table class=\"table3\" align=\"center\" height=\"20\">\n");

            //検索
            strMessage = funcMakeLink(clsCommon.glbFuncSearch, strPath);
            sbMessage.Append("<tr class=\"inp\">\n");
            sbMessage.Append("<td width=\"20%\" valign=\"middle\"><font color=#696969>検索条件</font></td>\n");
            sbMessage.Append("<form action=\"" + strMessage + "\" method=\"post\">\n");
            sbMessage.Append("<td width=\"70%\" valign=\"middle\">\n");
            sbMessage.Append("<input type=\"text\" name=\"condition\" size=\"80\">\n");
            sbMessage.Append("</td>\n");
            sbMessage.Append("<td width=\"10%\" align=\"left\">\n");
            sbMessage.Append("<button type=\"submit\" name=\"submit\" value=\"検索\"><font color=\"#FF0000\"><b>検索</b></font>\n");
            sbMessage.Append("</td></form></tr></table>\n");

            return sbMessage.ToString();
        }

        string funcMakeLink(string strFunc, string strPath)
        {
            // Same link with no position parameter.
            return funcMakeLink(strFunc, strPath, "");
        }

        string funcMakeLink(string strFunc, string strPath, string strUp)
        {
            string strMessage = "";
            StringBuilder sbBuffer = new StringBuilder();
            //SortはDispを付与
            string strFuncBuf = strFunc;
            // Sort pseudo-functions are sent as Disp; the actual sort choice travels in the sort
            // parameters added below.
            if (strFunc == clsCommon.glbSortName || strFunc == clsCommon.glbSortDate)
            {
                strFuncBuf = clsCommon.glbFuncDisp;
            }

            // Each value goes through funcScramble. Title and config are copied from the current
            // request so they persist from page to page.
            sbBuffer.Append(clsCommon.glbFunc + "=" + clsCommon.funcScramble(strFuncBuf));
            sbBuffer.Append("&" + clsCommon.glbDir + "=" + clsCommon.funcScramble(strPath));
            strMessage = objEnvironments.funcGetValues(clsCommon.glbTitle);
            sbBuffer.Append("&" + clsCommon.glbTitle + "=" + clsCommon.funcScramble(strMessage));
            strMessage = objEnvironments.funcGetValues(clsCommon.glbConfig);
            sbBuffer.Append("&" + clsCommon.glbConfig + "=" + clsCommon.funcScramble(strMessage));

            if (strUp.Length > 0)
            {
                sbBuffer.Append("&" + clsCommon.glbPosition + "=" + clsCommon.funcScramble(strUp));
            }
            // Sort links toggle: if the same column is currently ascending the link asks for
            // glbSortSeqD, otherwise glbSortSeqA. With Name ascending active, the name header
            // requests Name descending while the date header requests Date ascending.
            if (strFunc == clsCommon.glbSortName)
            {
                if (objEnvironments.strSortItem == clsCommon.glbSortName &&
                   objEnvironments.strSortSeq == clsCommon.glbSortSeqA)
                {
                    sbBuffer.Append("&" + clsCommon.glbSort + "=" + clsCommon.funcScramble(clsCommon.glbSortName));
                    sbBuffer.Append("&" + clsCommon.glbSortSeq + "=" + clsCommon.funcScramble(clsCommon.glbSortSeqD));
                }
                else
                {
                    sbBuffer.Append("&" + clsCommon.glbSort + "=" + clsCommon.funcScramble(clsCommon.glbSortName));
                    sbBuffer.Append("&" + clsCommon.glbSortSeq + "=" + clsCommon.funcScramble(clsCommon.glbSortSeqA));
                }
            }
            else if (strFunc == clsCommon.glbSortDate)
            {
                if (objEnvironments.strSortItem == clsCommon.glbSortDate &&
                   objEnvironments.strSortSeq == clsCommon.glbSortSeqA)
                {
                    sbBuffer.Append("&" + clsCommon.glbSort + "=" + clsCommon.funcScramble(clsCommon.glbSortDate));
                    sbBuffer.Append("&" + clsCommon.glbSortSeq + "=" + clsCommon.funcScramble(clsCommon.glbSortSeqD));
                }
                else
                {
                    sbBuffer.Append("&" + clsCommon.glbSort + "=" + clsCommon.funcScramble(clsCommon.glbSortDate));
                    sbBuffer.Append("&" + clsCommon.glbSortSeq + "=" + clsCommon.funcScramble(clsCommon.glbSortSeqA));
                }
            }
            // Admin mode reaches the next request by adding glbUser=glbUserAdmin to every link
            // built while flgAdmin is set.
            if (objEnvironments.flgAdmin)
            {
                sbBuffer.Append("&" + clsCommon.glbUser + "=" + clsCommon.funcScramble(clsCommon.glbUserAdmin));
            }
            // The result is glbUrl, '?', the query and a trailing '&'.
            return (clsCommon.glbUrl + "?" + sbBuffer.ToString() + "&");
        }

        public void subHtmlHeader()
        {
            // Starts the response: the Content-type and charset lines end with a blank line,
            // followed by the head with no-cache meta tags and the CSS classes the body builders
            // use. Each HTML path calls this once before any body output, and subHtmlFooter closes
            // the page.
            string strTitle = objEnvironments.funcGetValues(clsCommon.glbTitle);

            StringBuilder sbHtml = new StringBuilder();
            sbHtml.Append("Content-type: text/html\n");
            sbHtml.Append("charset:" + clsCommon.glbCharset + "\n\n");
            sbHtml.Append("<html><head><title>" + HttpUtility.HtmlEncode(strTitle) + "</title>\n");
            sbHtml.Append("<meta http-equiv=\"Content-Type\" content=\"text/html; charset=" + clsCommon.glbCharset + "\" />\n");
            //キャッシュ配信させない為
            sbHtml.Append("<meta http-equiv=\"Pragma\" content=\"no-cache\" />\n");
            sbHtml.Append("<meta http-equiv=\"Cache-Control\" content=\"no-cache\" />\n");
            sbHtml.Append("<meta http-equiv=\"Expires\" content=\"0\" />\n");
            //CSS & style
            sbHtml.Append("<style type=\"text/css\">\n");
            sbHtml.Append("<!--\n");
            sbHtml.Append(".table    { width:" + clsCommon.glbWidthTable + "; text-align:center}\n");
            //管理者メニュー部
            string strImage = clsCommon.glbImageFolder + "/folder_back.gif";
            sbHtml.Append(".table2   { background-image:url(" + strImage + ");\n");
            sbHtml.Append("            width:" + clsCommon.glbWidthTable + ";\n");
            sbHtml.Append("            height:70;\n");
            sbHtml.Append("            border-bottom-style: double;\n");
            sbHtml.Append("            border-bottom-color: #006699 }\n");
            //今のへヤ/懸案系
            sbHtml.Append(".table3   { width:" + clsCommon.glbWidthTable + ";\n");
            sbHtml.Append("            height:35;\n");
            sbHtml.Append("            border-bottom-style: double;\n");
            sbHtml.Append("            border-bottom-color: #006699 }\n");
            //ニュース部
            strImage = clsCommon.glbImageFolder + "/folder_msg.gif";
            sbHtml.Append(".table4   { background-image:url(" + strImage + ");\n");
            sbHtml.Append("            width:" + clsCommon.glbWidthTable + ";\n");
            sbHtml.Append("            height:30; }\n");
            sbHtml.Append(".ErrTable { width:600; text-align:center;\n");
            sbHtml.Append("            border-style: double;\n");
            sbHtml.Append("            border-color: #006699 }\n");
            sbHtml.Append(".midashi0 {background-color:#333399}\n");

            sbHtml.Append(".midashi1 {font-size:10pt; font-weight:bold; font-family:sans-serif;text-align:center}\n");
            sbHtml.Append(".NumData  {text-align: right}\n");
            sbHtml.Append(".Icon     {text-align: left}\n");
            sbHtml.Append(".TextData {text-align: left}\n");
            sbHtml.Append(".inp      {font-size:10pt; font-weight:bold; font-family:sans-serif; padding-top:2px; vertical-align:middle}\n");
            sbHtml.Append(".title    {text-align:left; font-weight:bold; vertical-align:middle; font-size:14pt; color:#CCCC00}\n");
            sbHtml.Append(".time     {text-align:right; vertical-align:bottom; font-size:12pt; color:#CC0033}\n");
            sbHtml.Append(".warning  {vertical-align:middle; font-size:12pt; font-weight:bold; color:#FF0000}\n");
            sbHtml.Append("-->\n</style></head>");
            //出力
            clsCommon.printf(sbHtml.ToString());
        }

        public void subHtmlFooter()
        {
            // Closes the html element opened by subHtmlHeader; the body builders close their own
            // body element.
            clsCommon.printf("</html>\n");
        }

        void subConfirm(string strMessage, string strLink, string strFileName, int intOkNg)
        {
            string strImage = clsCommon.glbImageFolder + "/warning.gif";
            // Only the leaf name is sent, scrambled, in the hidden filename field; the target
            // folder comes from strLink.
            string strFilePath = clsCommon.funcScramble(strFileName);

            StringBuilder sbBuffer = new StringBuilder();
            sbBuffer.Append("<table class=\"ErrTable\" align=\"center\">\n");
            sbBuffer.Append("<tr><td>\n");
            //Formタグ
            sbBuffer.Append("<form action=\"" + strLink + "\" method=\"post\">\n");
            sbBuffer.Append("<tr><td align=\"center\" class=\"warning\"><img src=\"" + strImage + "\" width=\"30\" height=\"30\">" + strMessage + "\n");
            sbBuffer.Append("<input type=\"hidden\" name=\"filename\" value=\"" + strFilePath + "\">\n");
            // intOkNg 0 offers a single OK button for a notice that cannot proceed; any other
            // value offers Yes and No. All buttons are named select, which subDelete reads.
            if (intOkNg == 0)
            {
                sbBuffer.Append("<input type=\"submit\" name=\"select\" value=\"OK\">\n");
            }
            else
            {
                sbBuffer.Append("<input type=\"submit\" name=\"select\" value=\"Yes\">\n");
                sbBuffer.Append("<input type=\"submit\" name=\"select\" value=\"No\">\n");
            }
            sbBuffer.Append("</td></tr>\n");
            sbBuffer.Append("</form></td></tr></table>\n");
            sbBuffer.Append("<br>\n");
            clsCommon.printf(sbBuffer.ToString());
        }

        void subError(string strError)
        {
            // Writes only a message-box fragment, so the page header must already be out;
            // subErrorPage wraps it for paths that have not started a page.
            string strImage = clsCommon.glbImageFolder + "/warning.gif";
            StringBuilder sbBuffer = new StringBuilder();
            sbBuffer.Append("<table class=\"ErrTable\" align=\"center\">\n");
            sbBuffer.Append("<tr align=\"center\">\n");
            sbBuffer.Append("<td class=\"warning\"><img src=\"" + strImage + "\" width=\"30\" height=\"30\">&nbsp&nbsp" + strError + "</td>\n");
            sbBuffer.Append("</tr></table>\n<br>\n");
            clsCommon.printf(sbBuffer.ToString());
        }

        void subErrorPage(string strError)
        {
            // A complete page holding just the message, for paths that return before the normal
            // header is written.
            subHtmlHeader();
            subError(strError);
            subHtmlFooter();
        }

        void subDumpParam()
        {
            // Writes a heading, then one name=value line per entry of arrayParameter, with values
            // printed as stored.
            clsCommon.printf("=== PARAMETERS ===");
            foreach (clsEnvironments.webParameter strParam in objEnvironments.arrayParameter)
            {
                string strData = strParam.strName + "=" + strParam.strValue;
                clsCommon.printf(strData);
            }
        }
    }
}
