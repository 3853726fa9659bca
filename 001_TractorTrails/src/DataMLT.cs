/*
 * Loads a table of text keyed by string from a UTF-16 file chosen by language, then answers
 * lookups from it. CreateWithFile builds the path from a base name plus a language suffix through
 * the game's System object, reads two bytes per character, and fills the dictionary with key and
 * value pairs split on '|' and line breaks. GetText reads that same dictionary but also adds a key
 * when a lookup misses, so a lookup made before loading leaves a fallback that blocks the real
 * entry, since duplicates are dropped; loading again for another language likewise keeps existing
 * entries.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Text;
using System.Reflection;

using Sce.PlayStation.Core;

namespace TractorTrails
{
	public enum DataMLTLanguageType
	{
		NotSet = 0,
		English = 2,
		French = 3,
		German = 4,
		Italian = 5,	
		Spanish = 6,
		Max = 7,
	}
	
	public class DataMLT
	{	
		private DataMLTLanguageType	m_language;

		/// <summary>
		/// Indexed by the DataMLTLanguageType value: slot 0 is NotSet, slot 1 has no member, and
		/// slots 2 to 6 run English to Spanish, so French, 3, gives FR.
		/// </summary>
		private string[] MLTLanguageSuffix = new string[]
		{
			"",
			"",
			"EN",
			"FR",
			"DE",
			"IT",
			"ES",
		};
		
		private Dictionary<string, string> m_dictionary = new Dictionary<string, string>();

		public DataMLT()
		{
			m_language = DataMLTLanguageType.English;
		}
		
		public virtual void Dispose()
		{		
			// clear all
			m_dictionary.Clear();			
		}
		
		/// <summary>
		/// A missing key returns the key itself and is stored as its own value, so each miss is
		/// logged once and later calls for it return silently.
		/// </summary>
		public string GetText(string pKey)
		{
			string pContent = "";
			
			if (m_dictionary.TryGetValue(pKey, out pContent) == false) {			
				pContent = pKey;
				m_dictionary.Add(pKey, pContent);
				
				GarnoLio.OEUtils.Log("Missing MLT! : "+pKey);
			}
			return pContent;
		}
				
		public void CreateWithFile(string pName, string pExt, DataMLTLanguageType language)
		{
			string pNewFilePath;
			GetFilePathFromLanguageType(pName, pExt, language, out pNewFilePath);
			
			// The language and dictionary stay unchanged when the file is absent, including when
			// no System supplied a path and the path is empty.
			if (File.Exists(pNewFilePath)==false) {
				GarnoLio.OEUtils.Log("DataMLT: Error, can't open file!");
				return;
			}
			
			
			m_language = language;
			
			string fileBuffer = "";
			string fileBufferSub = "";
			string word4 = "";
			string word5 = "";
			int count = 0;

			byte[] bytes = new byte[2];

			UnicodeEncoding unicode = new UnicodeEncoding();
			
			string temp;
			using (BinaryReader br = new BinaryReader(File.OpenRead(pNewFilePath)))
			{
				bool skipFirstTwoBytes = true;
				
				while (br.BaseStream.Position < br.BaseStream.Length)
				{
					// Each two-byte group decodes as one UTF-16 little-endian character; the first
					// group of the file is discarded.
					bytes = br.ReadBytes(2);
					if (skipFirstTwoBytes) {
						skipFirstTwoBytes = false;
					}
					else {
						temp = unicode.GetString(bytes);
						fileBuffer+= temp;
						
						// With CRLF lines, "key|value\r\n" stores the key at '|' (count 0), the
						// value at '\r' (count 1), sees '\n' as count 2 and resets; any field past
						// the second is ignored.
						if (temp=="|" || temp=="\r" || temp=="\n") {
							if (count == 0 || count == 1) {
								int length = fileBuffer.Length;
								// Drops the delimiter just appended; a one-character field such as
								// "a|" is only two characters long and leaves fileBufferSub empty.
								if (length>2) {
									fileBufferSub = fileBuffer.Substring(0, length-1);
								}
								
								if (count == 0) {
									word4 = fileBufferSub;
								}
								else if (count == 1) {
									word5 = fileBufferSub;
									// Add throws on a duplicate key; the empty catch keeps the
									// first value and parsing goes on.
									try {
										m_dictionary.Add(word4, word5);
			                        }
			                        catch {
			                        }
								}
							}
							count++;
							if (temp=="\n") count = 0;
							fileBuffer = fileBufferSub = "";
						}					
					}
				}
			}
		}

		/// <summary>
		/// Each step shifts left by 5, folds bits 27 to 31 of the old value back into the low five
		/// bits, then XORs in the character. For "ab": 97, then 97&lt;&lt;5 = 3104, XOR 98 gives
		/// 3138. Bits above 31 are never masked, so longer strings keep them.
		/// </summary>
		private static UInt64 HashSmallString(ref string str)
	    {
	        UInt64 hashval     = 0;
	        
	        int length           =str.Length;    

	        UInt64 mask        = 0xF8000000;
	        UInt64 overflow    = 0;

	        // Use conventional string hash to create hash value for short strings
	        for (int i=0; i<length; i++)
	        {
	            overflow  = hashval&mask;
	            overflow >>=(32-5);
	            
	            hashval <<= 5;
	            hashval ^= overflow;
	            
	            hashval ^= str[i];
	        }   
			
			return hashval;
	    }	
			
		protected void GetFilePathFromLanguageType(string pName, string pExt, DataMLTLanguageType language, out string pNewFilePathOut)
		{
			// For pName "Text" and French this gives "Text_FR"; the System then combines it with
			// pExt into a full path.
			string pNewName = String.Format("{0}_{1}", pName, MLTLanguageSuffix[(int)language]);
		
			System pSystem = Globals.g_pGameManager.GetSystem();
			if (pSystem != null) {
				pSystem.GetFilePath(pNewName, pExt, out pNewFilePathOut);
			}
			else {
				pNewFilePathOut = "";
			}		
		}
		
	}
}
