/*
 * Calls the program's helpers directly in the test process: scrambling, reading the settings file,
 * splitting a multipart upload, byte search and form-body parsing. The multipart test sets
 * CONTENT_TYPE for the whole test process before parsing.
 */
using System;
using System.IO;
using System.Linq;
using System.Text;
using Xunit;

namespace Contents.Tests
{
    // The rules that the jobs rest on, called in this process.
    public class RuleTests
    {
        [Fact]
        public void ScrambleRoundTripsAndRejectsTextItDidNotMake()
        {
            // Every printable ASCII character from space to tilde.
            string strAscii = new string(Enumerable.Range(' ', '~' - ' ' + 1).Select(i => (char)i).ToArray());
            Assert.Equal(strAscii, clsCommon.funcUnScramble(clsCommon.funcScramble(strAscii)));
            // Full-width letters, a space and kanji must round-trip too.
            Assert.Equal("ＷＥＢ 総務", clsCommon.funcUnScramble(clsCommon.funcScramble("ＷＥＢ 総務")));
            // Pins the exact output for one character, so any change to the scheme fails here.
            Assert.Equal("MtLs", clsCommon.funcScramble("A"));
            // The same output one character short unscrambles to an empty string.
            Assert.Equal("", clsCommon.funcUnScramble("MtL"));
            // A path-like string not made by funcScramble also gives an empty string.
            Assert.Equal("", clsCommon.funcUnScramble("../x"));
        }

        [Fact]
        public void ConfigDataKeepsNameValueLinesWithoutComments()
        {
            string strFile = Path.GetTempFileName();
            // The lines include a comment line, an inline comment after #, a line with two bars, a
            // line with no bar, and an empty line.
            File.WriteAllLines(strFile, new[] { "# 設定", "TITLE|社内 # 名前", "MENU|総務,/a", "BAD|a|b", "NOBAR", "", "NEWS|n.txt" }, Cgi.encSjis);
            clsConfigData objConfig = new clsConfigData(strFile);
            File.Delete(strFile);
            // The inline comment is cut and the space before it trimmed.
            Assert.Equal("社内", objConfig.strTitle);
            Assert.Equal("n.txt", objConfig.strNews);
            // Only the three well-formed lines are kept, in file order.
            Assert.Equal(new[] { "TITLE=社内", "MENU=総務,/a", "NEWS=n.txt" },
                objConfig.arrayConfig.Cast<clsConfigData.clsParameter>().Select(o => o.strName + "=" + o.strValue));
        }

        [Fact]
        public void MultiPartTakesTheFileNameAndTheDataBetweenBoundaries()
        {
            Environment.SetEnvironmentVariable("CONTENT_TYPE", "multipart/form-data; boundary=XyZ");
            // The part's data contains a prefix of the boundary, which must not end the part.
            byte[] bBody = Cgi.encSjis.GetBytes("--XyZ\r\nContent-Disposition: form-data; name=\"fname\"; filename=\"報告.txt\"\r\n"
                + "Content-Type: text/plain\r\n\r\nline1\r\n--Xy\r\nline2\r\n--XyZ--\r\n");
            clsMultiPart objPart = new clsMultiPart(bBody);
            Assert.Equal("報告.txt", objPart.strUploadFileName);
            // The CR LF before the closing boundary is not part of the data.
            Assert.Equal("line1\r\n--Xy\r\nline2", Encoding.ASCII.GetString(objPart.bFileData));

            objPart = new clsMultiPart(Encoding.ASCII.GetBytes("--XyZ\r\nContent-Disposition: form-data; name=\"other\"\r\n\r\nv\r\n--XyZ--\r\n"));
            // A part with no filename leaves the name empty and the data null.
            Assert.Equal("", objPart.strUploadFileName);
            Assert.Null(objPart.bFileData);
        }

        [Fact]
        public void ByteIndexOfFindsWholeRunsOnly()
        {
            byte[] bOrg = { 1, 2, 3, 2, 3 };
            Assert.Equal(1, clsCommon.byteIndexOf(bOrg, new byte[] { 2, 3 }));
            // Starting at index 2 skips the first match at 1 and finds the next one at 3.
            Assert.Equal(3, clsCommon.byteIndexOf(bOrg, new byte[] { 2, 3 }, 2));
            Assert.Equal(-1, clsCommon.byteIndexOf(bOrg, new byte[] { 3, 4 }));
            // A pattern longer than the array is never found.
            Assert.Equal(-1, clsCommon.byteIndexOf(bOrg, new byte[] { 1, 2, 3, 2, 3, 4 }));
            // A null array or an empty pattern both give -1.
            Assert.Equal(-1, clsCommon.byteIndexOf(null, bOrg));
            Assert.Equal(-1, clsCommon.byteIndexOf(bOrg, new byte[0]));
        }

        [Fact]
        public void ContentParserSplitsTheBodyIntoParameters()
        {
            // The body has spaces around a pair, a plus sign, an empty value, a percent escape and
            // a repeated name.
            HttpContentParser objParser = new HttpContentParser(new MemoryStream(Encoding.UTF8.GetBytes("a=1& b = x+y &empty=&c=%41&a=2")));
            Assert.True(objParser.Success);
            // The later of two duplicates wins.
            Assert.Equal("2", objParser.Parameters["a"]);
            // Spaces around the name and value are trimmed, and + is kept and not turned into a
            // space.
            Assert.Equal("x+y", objParser.Parameters["b"]);
            // Percent escapes are left as they are.
            Assert.Equal("%41", objParser.Parameters["c"]);
            // A pair with an empty value is not stored.
            Assert.False(objParser.Parameters.ContainsKey("empty"));
            // An empty body reports failure.
            Assert.False(new HttpContentParser(new MemoryStream(new byte[0])).Success);
        }
    }
}
