/*
 * Extracts one uploaded file from a multipart/form-data body. The boundary comes from
 * CONTENT_TYPE. Byte searches then find the part whose field is named fname, its quoted file name,
 * and the bytes between the blank line after the part headers and the next boundary. If parsing
 * fails, strUploadFileName stays empty and bFileData stays null.
 */
using System;
using System.Text;
using System.IO;		//FileStream

namespace Contents
{
	class clsMultiPart
	{
		Encoding encSjis = Encoding.GetEncoding ("Shift_JIS");
		private byte[] bPostData;
		public byte[] bFileData;
		public string strUploadFileName = "";
		private string strBoundary = "";
		private string strNewline = "\r\n";

		public  clsMultiPart(byte[] _bPostData)
		{
			bPostData = _bPostData;													//post data
			clsCommon.logOut ("bPostData>length:[" + bPostData.Length + "]");
			string strContentType = Environment.GetEnvironmentVariable ("CONTENT_TYPE") ?? "";
			string strB1 = "multipart/form-data; boundary=";
			int pos = strContentType.IndexOf (strB1);
			if (pos >= 0) {
				// Inside the body, each part delimiter is "--" followed by the boundary from the
				// header.
				strBoundary = "--" + strContentType.Substring(strB1.Length);
				this.subParse();
			}

		}


		private void subParse ()
		{
			string strTmp1 = strBoundary + strNewline;
			byte[] bTmp1 = encSjis.GetBytes (strTmp1);
			int pos1 = clsCommon.byteIndexOf (bPostData, bTmp1);
			if (pos1 < 0) {
				return;					//parse NG;
			} else {
				int pos2 = bTmp1.Length;
				string stF1 = "Content-Disposition: form-data; name=\"fname\"; filename=";
				bTmp1 = encSjis.GetBytes (stF1);
				int pos3 = clsCommon.byteIndexOf (bPostData, bTmp1, pos2);
				if (pos3 < 0) {
					return;					//parse NG;
				}
				int pos4 = pos3 + bTmp1.Length;
				bTmp1 = encSjis.GetBytes (strNewline);
				int pos5 = clsCommon.byteIndexOf (bPostData, bTmp1, pos4);
				if (pos5 < 0) {
					return;					//parse NG;
				}
				// pos4 points at the opening quote and pos5 at the CR ending the header line, so
				// subtracting 2 drops both quotes. With "a.txt" the span is 7 bytes and nameLen is
				// 5, copied from pos4 + 1.
				int nameLen = pos5 - pos4 - 2;
				if (nameLen <= 0) {
					return;				//parse	NG
				}
				byte[] bTmp2 = new byte[nameLen];

				Buffer.BlockCopy (bPostData, pos4 + 1, bTmp2, 0, nameLen);				//files name
				this.strUploadFileName = encSjis.GetString(bTmp2);

				//get file body
				string stFS = strNewline + strNewline;
				bTmp1 = encSjis.GetBytes (stFS);
				pos2 = pos5 + bTmp1.Length;
				pos3 = clsCommon.byteIndexOf (bPostData, bTmp1, pos2);
				if (pos3 < 0) {
					return;					//parse NG;
				}

				pos2 = pos3 + bTmp1.Length;
				stF1 = strNewline + strBoundary;
				bTmp1 = encSjis.GetBytes (stF1);
				pos3 = clsCommon.byteIndexOf (bPostData, bTmp1, pos2);
				// Without a closing boundary, the file runs to the end of the body.
				if (pos3 < 0) {
					pos3 = bPostData.Length;
				}
				int fileLen = pos3 - pos2;
				bFileData = new byte[fileLen];	
				Buffer.BlockCopy (bPostData, pos2, bFileData, 0, fileLen);

			}
		}


	}
}
