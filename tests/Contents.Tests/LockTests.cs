/*
 * Checks the password gates: admin login against __pass_admin.txt, folders locked by
 * __pass_lock.txt, and the breadcrumb of nested folders. Each request runs in a fresh process, so
 * a password opens a folder only for the request that posts it.
 */
using System.IO;
using Xunit;

namespace Contents.Tests
{
    // Admin login, password-locked folders and the breadcrumb below a MENU folder.
    public class LockTests
    {
        [Fact]
        public void AdminLoginChecksThePasswordFile()
        {
            using Cgi cgi = new Cgi();
            // Empty lines around the password still let "kanri" log in.
            cgi.funcWrite("share/__pass_admin.txt", "\nkanri\n");
            cgi.funcWrite("share/doc.txt", "x");
            string strQuery = cgi.funcLink("admin", cgi.strShare);
            // An empty password and a wrong one give different messages.
            Assert.Contains("パスワードが未入力です", cgi.funcPost(strQuery, "password", ""));
            string strPage = cgi.funcPost(strQuery, "password", "wrong");
            Assert.Contains("パスワードが間違っています", strPage);
            Assert.DoesNotContain("新規フォルダ", strPage);

            strPage = cgi.funcPost(strQuery, "password", "kanri");
            // After a good login, the page offers new folder, upload and delete controls, and its
            // links carry the scrambled user=admin.
            Assert.Contains("新規フォルダ", strPage);
            Assert.Contains("アップロードファイル", strPage);
            Assert.Contains("/images/btn_del.gif", strPage);
            Assert.Contains("&user=" + clsCommon.funcScramble("admin"), strPage);
        }

        [Fact]
        public void LockedFolderOpensWithItsPasswordOnly()
        {
            using Cgi cgi = new Cgi();
            cgi.funcWrite("share/locked/__pass_lock.txt", "himitsu");
            cgi.funcWrite("share/locked/plan.txt", "x");
            string strDir = Path.Combine(cgi.strShare, "locked");
            string strPage = cgi.funcGet(cgi.funcLink("disp", strDir));
            Assert.Contains("パスワードで保護されています", strPage);
            Assert.DoesNotContain("plan", strPage);
            Assert.Contains("パスワードで保護されています", cgi.funcPost(cgi.funcLink("password", strDir), "password", "wrong"));
            Assert.Contains(">plan</td>", cgi.funcPost(cgi.funcLink("password", strDir), "password", "himitsu"));
            // A later request without the password, even one moving up, finds the folder locked
            // again.
            Assert.DoesNotContain("plan", cgi.funcGet(cgi.funcLink("disp", strDir, "position", "up")));

            string strSub = Path.Combine(strDir, "sub");
            cgi.funcWrite("share/locked/sub/memo.txt", "x");
            // The lock covers subfolders, and the parent folder's password opens them.
            Assert.Contains("パスワードで保護されています", cgi.funcGet(cgi.funcLink("disp", strSub)));
            Assert.Contains(">memo</td>", cgi.funcPost(cgi.funcLink("password", strSub), "password", "himitsu"));

            string strFile = Path.Combine(strSub, "memo.txt");
            strPage = cgi.funcGet(cgi.funcLink("download", strFile));
            Assert.Contains("パスワードで保護されています", strPage);
            // The password form posts back to the same download query.
            Assert.Contains("?" + cgi.funcLink("download", strFile) + "\" method", strPage);
            // Posting the password sends the headers, a blank line, then the file's content.
            Assert.EndsWith("\n\nx", cgi.funcPost(cgi.funcLink("download", strFile), "password", "himitsu"));

            cgi.funcWrite("share/__pass_admin.txt", "kanri");
            // A wrong admin password does not open the locked folder either.
            Assert.DoesNotContain("plan", cgi.funcPost(cgi.funcLink("admin", strDir), "password", "wrong"));
        }

        [Fact]
        public void BreadcrumbHasOneLinkALevel()
        {
            using Cgi cgi = new Cgi();
            string strDir = Path.Combine(cgi.strShare, "a", "b");
            Directory.CreateDirectory(strDir);
            string strPage = cgi.funcGet(cgi.funcLink("disp", strDir));
            string strUp = "&position=" + clsCommon.funcScramble("up") + "&";
            // funcLink ends with '&', so it is trimmed before position=up is appended. Each level
            // links to its own folder.
            Assert.Contains(cgi.funcLink("disp", Path.Combine(cgi.strShare, "a")).TrimEnd('&') + strUp + "\">a</a>", strPage);
            Assert.Contains(cgi.funcLink("disp", strDir).TrimEnd('&') + strUp + "\">b</a>", strPage);
        }
    }
}
