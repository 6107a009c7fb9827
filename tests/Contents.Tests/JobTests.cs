/*
 * Drives each job of the program end to end. Each test builds a temporary site with Cgi, writes
 * files and settings, and runs the program as a child process with a query from funcQuery or
 * funcLink. It then checks the returned Shift_JIS page, the raw bytes, or the file system. Tests
 * share no state, because each using-declared Cgi deletes its root when the test returns. Where a
 * test needs admin rights, it writes __pass_admin.txt into the MENU folder before sending
 * user=admin.
 */
using System;
using System.IO;
using System.Linq;
using System.Text;
using Xunit;

namespace Contents.Tests
{
    // One test a job, each through the built program as the web server runs it.
    public class JobTests
    {
        [Fact]
        public void MenuListsEachMenuAndLinkLine()
        {
            using Cgi cgi = new Cgi();
            // These settings replace the constructor's, so the MENU folders /a and /b are never
            // created. The menu page does not need them to exist.
            cgi.subSettings("MENU|総務,/a", "MENU|技術,/b", "LINK|社外,www.example.com,説明");
            // The menu job is reached with only func and config, and no title.
            string strPage = cgi.funcGet(Cgi.funcQuery("func", "menu", "config", cgi.strConfig));
            string strConfig = "config=" + clsCommon.funcScramble(cgi.strConfig);
            // Each MENU line becomes a numbered function lcN in settings order. That function
            // hands makeLoc the config and that menu's title, both scrambled.
            Assert.Contains("function lc1() {\n\t    urlLoc = makeLoc(\"" + strConfig + "&title=" + clsCommon.funcScramble("総務") + "\")", strPage);
            Assert.Contains("function lc2() {\n\t    urlLoc = makeLoc(\"" + strConfig + "&title=" + clsCommon.funcScramble("技術") + "\")", strPage);
            Assert.Contains("function lc3() {\n\t    window.open(\"http://www.example.com\"", strPage);
            Assert.Contains("javascript:lc3()\"><b><font size=\"+0\">社外</font>", strPage);
        }

        [Fact]
        public void TopShowsTitleNewsContentsAndLinks()
        {
            using Cgi cgi = new Cgi();
            // Markup characters, a quote and newlines check that news text is escaped and not
            // passed through.
            string strNews = cgi.funcWrite("news.txt", "<b>新着</b> & \"更新\"\n二行目\n");
            // A __contents.txt in a MENU folder supplies that menu's description on the top page.
            cgi.funcWrite("share/__contents.txt", "共有の説明");
            cgi.subSettings("TITLE|社内サイト", "NEWS|" + strNews, "MENU|共有," + cgi.strShare, "LINK|社外,www.example.com,外部の説明");
            string strPage = cgi.funcGet(Cgi.funcQuery("func", "top", "config", cgi.strConfig));
            Assert.Contains("<b>社内サイト</b>", strPage);
            // Every newline, including the trailing one, becomes <br> after escaping.
            Assert.Contains("&lt;b&gt;新着&lt;/b&gt; &amp; &quot;更新&quot;<br>二行目<br>", strPage);
            Assert.Contains("共有の説明", strPage);
            Assert.Contains("外部の説明", strPage);
        }

        [Fact]
        public void FolderViewListsFoldersFilesAndNewsHidingControlFiles()
        {
            using Cgi cgi = new Cgi();
            // No func is sent later, so the view opens at the MENU folder named by title.
            Directory.CreateDirectory(Path.Combine(cgi.strShare, "資料"));
            cgi.funcWrite("share/report.txt", "x");
            cgi.funcWrite("share/__news.txt", "今週のお知らせ");
            cgi.funcWrite("share/__contents.txt", "説明");
            string strPage = cgi.funcGet(Cgi.funcQuery("config", cgi.strConfig, "title", Cgi.strMenu));
            Assert.Contains("資料</td>", strPage);
            // Files are listed by name without the .txt extension.
            Assert.Contains(">report</td>", strPage);
            Assert.Contains("今週のお知らせ", strPage);
            // Without admin rights, the names of control files starting with __ stay hidden,
            // though __news.txt still supplies text.
            Assert.DoesNotContain("__news", strPage);
            Assert.DoesNotContain("__contents", strPage);

            cgi.funcWrite("share/__pass_admin.txt", "kanri");
            // No password is posted; the password file plus user=admin is enough to list control
            // files.
            strPage = cgi.funcGet(cgi.funcLink("disp", cgi.strShare, "user", "admin"));
            Assert.Contains(">__news</font>", strPage);
            Assert.Contains(">__contents</font>", strPage);

            // A title containing angle brackets checks escaping in both the page title and the
            // table cell.
            cgi.subSettings("MENU|<社外秘>資料," + cgi.strShare);
            strPage = cgi.funcGet(Cgi.funcQuery("config", cgi.strConfig, "title", "<社外秘>資料"));
            Assert.Contains("<title>&lt;社外秘&gt;資料</title>", strPage);
            Assert.Contains(">&lt;社外秘&gt;資料</td>", strPage);
            Assert.Contains(">report</td>", strPage);
        }

        [Fact]
        public void SortByDateDescendingListsTheNewerFileFirst()
        {
            using Cgi cgi = new Cgi();
            // The older date goes on the name that sorts first by name, so the check below fails
            // unless the date sort is applied.
            File.SetLastWriteTime(cgi.funcWrite("share/a_old.txt", "1"), new DateTime(2020, 1, 1));
            cgi.funcWrite("share/b_new.txt", "2");
            string strPage = cgi.funcGet(cgi.funcLink("disp", cgi.strShare, "sort", "date", "sortSeq", "D"));
            // InRange(0, index of a_old) needs b_new to be present and to come before a_old.
            Assert.InRange(strPage.IndexOf(">b_new<"), 0, strPage.IndexOf(">a_old<"));
        }

        [Fact]
        public void DownloadSendsTheFileOrAnErrorPage()
        {
            using Cgi cgi = new Cgi();
            // Mixed binary bytes must arrive unchanged after the header.
            byte[] bData = { 0, 1, 0xFF, 13, 10, 65 };
            string strFile = Path.Combine(cgi.strShare, "data.bin");
            File.WriteAllBytes(strFile, bData);
            byte[] bOut = cgi.funcRun(cgi.funcLink("download", strFile));
            // The header lines end in bare LF, and a blank line separates them from the raw bytes.
            byte[] bHead = Encoding.ASCII.GetBytes("Content-type: application/octet-stream\nContent-Disposition: attachment; filename=data.bin\n\n");
            Assert.Equal(bHead.Concat(bData), bOut);
            // Holding the file open with FileShare.Read makes the second download succeed only if
            // the program asks for read access alone.
            using (FileStream fs = new FileStream(strFile, FileMode.Open, FileAccess.Read, FileShare.Read))
            {
                Assert.Equal(bHead.Concat(bData), cgi.funcRun(cgi.funcLink("download", strFile)));
            }

            string strPage = cgi.funcGet(cgi.funcLink("download", strFile + ".none"));
            Assert.Contains("ファイルがありません", strPage);
            string strPass = cgi.funcWrite("share/__pass_admin.txt", "kanri");
            // A control file requested without admin rights gets the same message as a missing
            // file.
            Assert.Contains("ファイルがありません", cgi.funcGet(cgi.funcLink("download", strPass)));
            // With user=admin, the password file's own text is sent as the download body.
            Assert.EndsWith("kanri", cgi.funcGet(cgi.funcLink("download", strPass, "user", "admin")));
        }

        [Fact]
        public void SearchListsMatchesInSubfoldersOrSaysTheConditionIsEmpty()
        {
            using Cgi cgi = new Cgi();
            cgi.funcWrite("share/top.txt", "1");
            cgi.funcWrite("share/sub/deep.txt", "2");
            cgi.funcWrite("share/sub/other.doc", "3");
            // The lock file makes locked/ and its subfolder inner/ password-protected.
            cgi.funcWrite("share/locked/__pass_lock.txt", "himitsu");
            cgi.funcWrite("share/locked/plan.txt", "4");
            cgi.funcWrite("share/locked/inner/memo.txt", "5");
            // The condition is posted as a form field; the wildcard is matched in subfolders too.
            string strPage = cgi.funcPost(cgi.funcLink("search", cgi.strShare), "condition", "*.txt");
            Assert.Contains(">top</td>", strPage);
            // A hit below the search folder is shown with its folder path joined by " / ".
            Assert.Contains(">sub / deep</td>", strPage);
            Assert.DoesNotContain("other", strPage);
            // Files of the locked folder and of its subfolder are left out when searching from
            // above it.
            Assert.DoesNotContain("plan", strPage);
            Assert.DoesNotContain("memo", strPage);

            string strLocked = Path.Combine(cgi.strShare, "locked");
            strPage = cgi.funcPost(cgi.funcLink("search", strLocked), "condition", "*.txt");
            Assert.Contains("パスワードで保護されています", strPage);
            // The password page keeps the condition in its form so the search can be repeated.
            Assert.Contains("name=\"condition\" value=\"*.txt\"", strPage);
            Assert.DoesNotContain(">plan</td>", strPage);
            // Posting the lock password with the condition searches the locked folder and its
            // subfolders.
            strPage = cgi.funcPost(cgi.funcLink("search", strLocked), "condition", "*.txt", "password", "himitsu");
            Assert.Contains(">plan</td>", strPage);
            Assert.Contains(">inner / memo</td>", strPage);

            strPage = cgi.funcPost(cgi.funcLink("search", cgi.strShare), "condition", "");
            Assert.Contains("検索条件が未入力です", strPage);
            // An empty condition gives a message, but the folder listing is still shown.
            Assert.Contains(">sub</td>", strPage);
        }

        [Fact]
        public void NewFolderIsMadeUnlessTheNameIsEmptyOrTaken()
        {
            using Cgi cgi = new Cgi();
            cgi.funcWrite("share/__pass_admin.txt", "kanri");
            string strQuery = cgi.funcLink("mkdir", cgi.strShare, "user", "admin");
            // The path field is posted scrambled, as the pages' own forms carry it.
            string strPath = clsCommon.funcScramble(cgi.strShare);
            string strPage = cgi.funcPost(strQuery, "fname", "議事録", "path", strPath);
            Assert.True(Directory.Exists(Path.Combine(cgi.strShare, "議事録")));
            Assert.Contains("議事録</td>", strPage);

            Assert.Contains("フォルダ名が入力されていません", cgi.funcPost(strQuery, "fname", "", "path", strPath));
            // A second request for the same name is refused, not silently accepted.
            Assert.Contains("フォルダ[議事録]は既に存在します", cgi.funcPost(strQuery, "fname", "議事録", "path", strPath));

            // funcPost encodes & and % as escapes and the space as +, so the folder exists under
            // this name only if form decoding restores it exactly.
            cgi.funcPost(strQuery, "fname", "R&D 100%", "path", strPath);
            Assert.True(Directory.Exists(Path.Combine(cgi.strShare, "R&D 100%")));
            // The refusal message escapes & as &amp;.
            Assert.Contains("フォルダ[R&amp;D 100%]は既に存在します", cgi.funcPost(strQuery, "fname", "R&D 100%", "path", strPath));

            // The same post without user=admin is refused even though the password file exists.
            strPage = cgi.funcPost(cgi.funcLink("mkdir", cgi.strShare), "fname", "無断", "path", strPath);
            Assert.Contains("管理者モードではありません", strPage);
            Assert.False(Directory.Exists(Path.Combine(cgi.strShare, "無断")));
        }

        [Fact]
        public void UploadSavesTheFileUnlessItExists()
        {
            using Cgi cgi = new Cgi();
            byte[] bData = { 0, 0xFF, 13, 10, 45, 45, 66 };
            string strType = "multipart/form-data; boundary=----WebKitFormBoundaryX";
            // A hand-built multipart body; each boundary line is two hyphens plus the boundary
            // from the Content-Type.
            byte[] bBody = Cgi.encSjis.GetBytes("------WebKitFormBoundaryX\r\n"
                + "Content-Disposition: form-data; name=\"fname\"; filename=\"資料.bin\"\r\n"
                + "Content-Type: application/octet-stream\r\n\r\n")
                .Concat(bData).Concat(Cgi.encSjis.GetBytes("\r\n------WebKitFormBoundaryX\r\n"
                + "Content-Disposition: form-data; name=\"submit\"\r\n\r\n送信\r\n"
                + "------WebKitFormBoundaryX--\r\n")).ToArray();
            // Here user=admin is sent, but no password file exists yet, so the upload is refused.
            string strPage = Cgi.encSjis.GetString(cgi.funcRun(cgi.funcLink("upload", cgi.strShare, "user", "admin"), strType, bBody));
            Assert.Contains("管理者モードではありません", strPage);
            Assert.False(File.Exists(Path.Combine(cgi.strShare, "資料.bin")));

            cgi.funcWrite("share/__pass_admin.txt", "kanri");
            string strQuery = cgi.funcLink("upload", cgi.strShare, "user", "admin");
            strPage = Cgi.encSjis.GetString(cgi.funcRun(strQuery, strType, bBody));
            // The saved file must match the sent bytes exactly, with no trailing line break from
            // the part.
            Assert.Equal(bData, File.ReadAllBytes(Path.Combine(cgi.strShare, "資料.bin")));
            Assert.Contains(">資料</td>", strPage);

            // Repeating the same upload is refused because the file now exists.
            strPage = Cgi.encSjis.GetString(cgi.funcRun(strQuery, strType, bBody));
            Assert.Contains("ファイルが存在します", strPage);
        }

        [Fact]
        public void DeleteAsksFirstThenDeletesOnYesOnly()
        {
            using Cgi cgi = new Cgi();
            cgi.funcWrite("share/__pass_admin.txt", "kanri");
            string strFile = cgi.funcWrite("share/old.txt", "x");
            cgi.funcWrite("share/full/keep.txt", "y");
            string strPage = cgi.funcGet(cgi.funcLink("delcheck", strFile, "user", "admin"));
            Assert.Contains("ファイル[old.txt]を削除しますか", strPage);
            // The confirmation form carries the scrambled file name in a hidden field and offers a
            // Yes button.
            Assert.Contains("name=\"filename\" value=\"" + clsCommon.funcScramble("old.txt") + "\"", strPage);
            Assert.Contains("value=\"Yes\"", strPage);

            string strQuery = cgi.funcLink("delete", cgi.strShare, "user", "admin");
            string strName = clsCommon.funcScramble("old.txt");
            // Answering No leaves the file.
            cgi.funcPost(strQuery, "select", "No", "filename", strName);
            Assert.True(File.Exists(strFile));
            // Yes without user=admin also leaves the file; only the admin request below deletes
            // it.
            cgi.funcPost(cgi.funcLink("delete", cgi.strShare), "select", "Yes", "filename", strName);
            Assert.True(File.Exists(strFile));
            cgi.funcPost(strQuery, "select", "Yes", "filename", strName);
            Assert.False(File.Exists(strFile));

            strPage = cgi.funcGet(cgi.funcLink("delcheck", Path.Combine(cgi.strShare, "full"), "user", "admin"));
            Assert.Contains("フォルダ[full]にファイルが存在するので削除できません", strPage);
            // A folder that still holds files gets a refusal and no Yes button.
            Assert.DoesNotContain("value=\"Yes\"", strPage);
        }

        [Fact]
        public void DirOutsideTheMenuFolderFallsBackToIt()
        {
            using Cgi cgi = new Cgi();
            cgi.funcWrite("share/inside.txt", "1");
            cgi.funcWrite("outside/secret.txt", "2");
            // A dir outside the MENU folder is replaced by the MENU folder, so its listing appears
            // and the outside file does not.
            string strPage = cgi.funcGet(cgi.funcLink("disp", Path.Combine(cgi.strRoot, "outside")));
            Assert.Contains(">inside</td>", strPage);
            Assert.DoesNotContain("secret", strPage);

            // A title that matches no MENU line lists nothing, even for a dir inside the MENU
            // folder.
            strPage = cgi.funcGet(Cgi.funcQuery("func", "disp", "dir", cgi.strShare, "title", "旧名", "config", cgi.strConfig));
            Assert.DoesNotContain("inside", strPage);
        }
    }
}
