using System;
namespace NorsaVio
{
	/// <summary>
	/// Decompresses GC-IRL learned IR strings and converts them to CCF (Pronto hex) format.
	/// </summary>
	internal static class GCIRL
	{
		/// <summary>
		/// Expands a compressed learned string field by field: two leading fields are copied as-is,
		/// then the L, T0, T1 and T2 words are gathered. The letters A to D stand for L, T0, T1 and
		/// T2 and are replaced by those saved words.
		/// </summary>
		internal static string UncompressGCIR(string strInput)
		{
			string strTemp=strInput;
			int nLength;
			char[] cHeader = new char[4096];
			string strLWord = "";
			string strT0 = "";
			string strT1 = "";
			string strT2 = "";
			int jj = 0;
			int ii = 0;
			bool word = false;
			string uncomprStr="";

			nLength=strTemp.Length;
			// Copies exactly the input length; the 4096-char array set at the declaration is
			// replaced here.
			cHeader=strTemp.ToCharArray(0, nLength);
			jj = 0;   // start of   <xxx>,L,H,V,<data>
			while(jj<nLength){
				if ((cHeader[jj])==','){
					ii=jj+1;
					break;
				}
				else {
					uncomprStr =uncomprStr+ cHeader[jj];
					ii=jj+1;
				}
				jj++;
			}
			uncomprStr+=",";
			jj = ii;
			while(jj<nLength){
				if ((cHeader[jj])==','){
					ii=jj+1;
					break;
				}
				else {
					uncomprStr =uncomprStr+ cHeader[jj];
					ii=jj+1;
				}
				jj++;
			}
			uncomprStr+=",";
			strLWord="";
			jj = ii;
			while(jj<nLength){
				if ((cHeader[jj])==','){
					ii=jj+1;
					break;
				}
				else {
					// Digits '0' to '9' are kept. 'A' to 'D' trigger a substitution, and all other
					// characters are skipped.
					if ((cHeader[jj]>'/')&&(cHeader[jj]<':')) {
						strLWord =strLWord+ cHeader[jj];
					}
					else {
						if ((cHeader[jj]>'@')&&(cHeader[jj]<'E')) {
							//add L to the uncompressed string for all list
							strLWord+=",";
							uncomprStr+=strLWord;
							word = true;
						}
					}
					ii=jj+1;
				}
				jj++;
			}
			strLWord+=",";
			jj = ii;
			while(jj<nLength){
				if ((cHeader[jj])==','){
					ii=jj+1;
					break;
				}
				else {
					if ((cHeader[jj]>'/')&&(cHeader[jj]<':')) {
						strLWord+=cHeader[jj];
					}
					else {
						if ((cHeader[jj]>'@')&&(cHeader[jj]<'E')) {
							if (!word) {
								uncomprStr+=strLWord;
								word = true;
							}
							uncomprStr=uncomprStr+","+strLWord;
						}
					}
					ii=jj+1;
				}
				jj++;
			}  // End of LWORD handling
			if (!word){
				uncomprStr+=strLWord;
			}
			else word = false;
			uncomprStr+=",";
			strT0="";
			jj = ii;
			while(jj<nLength){
				if ((cHeader[jj])==','){
					ii=jj+1;
					break;
				}
				else {
					if ((cHeader[jj]>'/')&&(cHeader[jj]<':')) {
						strT0+=cHeader[jj];
					}
					else {
						if ((cHeader[jj]>'@')&&(cHeader[jj]<'E')) {
							//add T0 to the uncompressed string for all list
							strT0+=",";
							uncomprStr+=strT0;
							word = true;
						}
					}
					ii=jj+1;
				}
				jj++;
			} // end of T0
			strT0+=",";
			// Returns early once the input is used up; later words are appended only when input
			// remains.
			if (ii>=nLength) return uncomprStr;
			jj = ii;
			while(jj<nLength){
				if ((cHeader[jj])==','){
					ii=jj+1;
					break;
				}
				else {
					if ((cHeader[jj]>'/')&&(cHeader[jj]<':')) {
						strT0+=cHeader[jj];
					}
					else {
						if ((cHeader[jj]>'@')&&(cHeader[jj]<'E')) {
							if (!word) {
								uncomprStr+=strT0;
							}
							// A letter can refer to a word not yet parsed, such as C inside T0;
							// that word is still empty at that point, so only a comma is added.
							switch(cHeader[jj])
							{
								case 'A':
									//add L to the uncompressed string
									uncomprStr=uncomprStr+","+strLWord;
									break;
								case 'B':
									//add T0 to the uncompressed string
									uncomprStr=uncomprStr+","+strT0;
									break;
								case 'C':
									//add T1 to the uncompressed string
									uncomprStr=uncomprStr+","+strT1;
									break;
								case 'D':
									//add T2 to the uncompressed string
									uncomprStr=uncomprStr+","+strT2;
									break;
							}
							word = true;
						}
					}
					ii=jj+1;
				}
				jj++;
			} // end of T0
			if (!word){
				uncomprStr+=strT0;
			}
			else word = false;
			if (ii>=nLength) return uncomprStr;
			uncomprStr+=",";
			strT1="";
			jj = ii;
			while(jj<nLength){
				if ((cHeader[jj])==','){
					ii=jj+1;
					break;
				}
				else {
					if ((cHeader[jj]>'/')&&(cHeader[jj]<':')) {
						strT1+=cHeader[jj];
					}
					else {
						if ((cHeader[jj]>'@')&&(cHeader[jj]<'E')) {
							//add T1 to the uncompressed string for all list
							strT1+=",";
							uncomprStr+=strT1;
							word = true;
						}
					}
					ii=jj+1;
				}
				jj++;
			} // end of T1
			strT1+=",";
			jj = ii;
			while(jj<nLength){
				if ((cHeader[jj])==','){
					ii=jj+1;
					break;
				}
				else {
					if ((cHeader[jj]>'/')&&(cHeader[jj]<':')) {
						strT1+=cHeader[jj];
					}
					else {
						if ((cHeader[jj]>'@')&&(cHeader[jj]<'E')) {
							if (!word) {
								uncomprStr+=strT1;
								word = true;
							}
							switch(cHeader[jj])
							{
								case 'A':
									//add L to the uncompressed string
									uncomprStr=uncomprStr+","+strLWord;
									break;
								case 'B':
									//add T0 to the uncompressed string
									uncomprStr=uncomprStr+","+strT0;
									break;
								case 'C':
									//add T1 to the uncompressed string
									uncomprStr=uncomprStr+","+strT1;
									break;
								case 'D':
									//add T2 to the uncompressed string
									uncomprStr=uncomprStr+","+strT2;
									break;
							}
						}
					}
					ii=jj+1;
				}
				jj++;
			} // end of T1
			if (!word){
				uncomprStr+=strT1;
			}
			else word = false;
			if (ii>=nLength) return uncomprStr;
			//end of T1
			uncomprStr+=",";
			strT2="";
			jj = ii;
			while(jj<nLength){
				if ((cHeader[jj])==','){
					ii=jj+1;
					break;
				}
				else {
					if ((cHeader[jj]>'/')&&(cHeader[jj]<':')) {
						strT2+=cHeader[jj];
					}
					else {
						if ((cHeader[jj]>'@')&&(cHeader[jj]<'E')) {
							//add T2 to the uncompressed string for all list
							strT2+=",";
							uncomprStr+=strT2;
							word = true;
						}
					}
					ii=jj+1;
				}
				jj++;
			} // end of T2
			strT2+=",";
			jj = ii;
			while(jj<nLength){
				if ((cHeader[jj])==','){
					ii=jj+1;
					break;
				}
				else {
					if ((cHeader[jj]>'/')&&(cHeader[jj]<':')) {
						strT2+=cHeader[jj];
					}
					else {
						if ((cHeader[jj]>'@')&&(cHeader[jj]<'E')) {
							if (!word) {
								uncomprStr+=strT2;
								word = true;
							}
							switch(cHeader[jj])
							{
								case 'A':
									//add L to the uncompressed string
									uncomprStr=uncomprStr+","+strLWord;
									break;
								case 'B':
									//add T0 to the uncompressed string
									uncomprStr=uncomprStr+","+strT0;
									break;
								case 'C':
									//add T1 to the uncompressed string
									uncomprStr=uncomprStr+","+strT1;
									break;
								case 'D':
									//add T2 to the uncompressed string
									uncomprStr=uncomprStr+","+strT2;
									break;
							}
						}
					}
					ii=jj+1;
				}
				jj++;
			} // end of T2
			if (!word){
				uncomprStr+=strT2;
			}
			else word = false;
			if (ii>=nLength) return uncomprStr;
			if (ii<nLength){
				uncomprStr+=",";   // repeat pattern
				jj = ii;
				while(jj<nLength){
					// In the trailing repeat section, commas are copied as-is alongside the
					// digits.
					if( ( (cHeader[jj] > '/')&&(cHeader[jj] <':') )||(cHeader[jj]==',' )) {
						uncomprStr+=cHeader[jj];
					}
					else
					{
						if ((cHeader[jj] > '@') && (cHeader[jj] < 'E')) {
							switch(cHeader[jj])
							{
								case 'A':
									//add L to the uncompressed string
									uncomprStr=uncomprStr+","+strLWord;
									break;
								case 'B':
									//add T0 to the uncompressed string
									uncomprStr=uncomprStr+","+strT0;
									break;
								case 'C':
									//add T1 to the uncompressed string
									uncomprStr=uncomprStr+","+strT1;
									break;
								case 'D':
									//add T2 to the uncompressed string
									uncomprStr=uncomprStr+","+strT2;
									break;
							}
						} // end of else if ((cHeader[jj] > '@') && (cHeader[jj] < 'E'))
					} // end of else of if( ( (cHeader[jj] > '/')&&(cHeader[jj] <':') )||(cHeader[jj]==',' ))
					jj++;
				} // end of while(jj<nLength)  // repeat pattern
			} // end of if (ii<nLength)
			return uncomprStr;
		} // end of UNcompressGCIR

		internal static string GCIRToCCF(string decompressedString)
		{
			string[] array;
			string out_str="0000 ";
			string freqstr="";
			string valstr="";
			string lenstr="0000";
			string s1=decompressedString;
			int freq, freqTmp, val, len, kk;
			char[] delimiterChars={','};
			array=s1.Split(delimiterChars, 1024);
			// Index 1 is read as the frequency, so the decompressed string must have it in that
			// position.
			freq=int.Parse(array[1]);
			if (freq==0) {
				throw new GC100Exception("Error parsing input string");
			}
			// Uses the same conversion as ConvertGCToPronto; for example, 40000 gives 41450/400 =
			// 103, written as "0067".
			freqTmp = 41450/(freq/100);
			freqstr = freqTmp.ToString("X04");
			// Counts pairs after the two header fields; they form the once sequence and the
			// repeat count is 0000.
			len = (array.Length-2)/2;
			lenstr = len.ToString("X04");
			out_str=out_str+freqstr+" "+lenstr+" 0000";
			for (kk=2;kk<array.Length;kk++) {
				// An empty field, including one left by a trailing comma, throws instead of being
				// skipped.
				if (array[kk].CompareTo("") == 0)
				{
					throw new GC100Exception ("Error parsing input string");
				}
				val=int.Parse(array[kk]);
				valstr = val.ToString("X04");
				out_str=out_str+" "+valstr;
			}
			return out_str;
		} // end of GCIRToCCF
	}
}
