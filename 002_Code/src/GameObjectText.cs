/*
 * Holds a text object's string, per-character scale, justification and length cap, and maps each
 * character to a region index in a font texture. SetText and SetMaxLength cut the string to the
 * cap. Those two setters and the size and justification setters all recompute the start offset.
 * The offset is zero for left justification, the summed scaled source widths of the glyphs for
 * right, and half that for centre.
 */
using System;

namespace GarnoLio
{
	public enum eTextJustifyType
	{
		Left = 0,	
		Right = 1,
		Centre = 2,
	}
}
namespace GarnoLio
{
	public class GameObjectText : GameObject
	{
		protected string m_Text;
		protected float m_CharWidth;
		protected float m_CharHeight;
		protected eTextJustifyType m_Justification;
		/// <summary>
		/// Zero means no cap on the number of characters.
		/// </summary>
		protected int m_MaxLength;
		protected float m_StartOffset;
		protected bool m_bHalfTexelFix = true;
		
		public GameObjectText()
		{
			m_Type = eObjectType.Text;
			m_Text = "";
			m_CharWidth = m_CharHeight = 1;
			m_Justification = eTextJustifyType.Left;
			m_MaxLength = 0;
			m_StartOffset = 0;
		}
		
		public virtual void SetText(string text)
		{
			m_Text = text;
			MaintainLength();
			CalcStartOffset();
		}

		public string GetText()
		{
			return m_Text;
		}
		
		public virtual void SetCharSize(float x, float y)
		{
			m_CharWidth = x;
			m_CharHeight = y;
			CalcStartOffset();
		}
		
		public virtual void SetJustification(eTextJustifyType newJustification)
		{
			m_Justification = newJustification;
			CalcStartOffset();
		}
		
		public virtual void SetMaxLength(int NumCharsMax)
		{
			m_MaxLength = NumCharsMax;
			MaintainLength();
			CalcStartOffset();
		}
		
		public override void Draw()
		{
			base.Draw ();
		}
		
		public override void Update(float TElapse)
		{
			base.Update (TElapse);
		}
		
		/// <summary>
		/// Width is the sum of each glyph's region width times the character width; height is the
		/// tallest scaled glyph, so regions 10 and 14 high at scale 2 give 28. Needs a texture set.
		/// </summary>
		public void GetTextDimension(String Text, ref float WidthOut, ref float HeightOut)
		{
			int numChars = Text.Length;
			WidthOut = 0;
			HeightOut = 0;
			if (numChars == 0)
			{
				return;
			}
			
			for (int itr = 0; itr < numChars; ++itr)
			{
				int region = GetRegionFromChar(Text[itr]);
				if (region >= 0)
				{
					WidthOut += m_Tex.GetRegionWidth(region) * m_CharWidth;
					float height = m_Tex.GetRegionHeight(region) * m_CharHeight;
					if (height > HeightOut)
					{
						HeightOut = height;
					}
				}
			}
		}
		
		public void SetApplyHalfTexelFix(bool apply)
		{
			m_bHalfTexelFix = apply;
		}
		
        /// <summary>
        /// Digits map to 0-9, capitals to 16-41 and lower case to 42-67, and the listed punctuation
        /// to fixed indexes. Any other character returns its own character code as the region.
        /// </summary>
        protected int GetRegionFromChar(char ch)
        {
			if (ch >= '0' && ch <= '9')
			{
				return ch - '0';
			}
			if (ch >= 'A' && ch <= 'Z')
			{
				return ch - 'A' + 16;
			}
			if (ch >= 'a' && ch <= 'z')
			{
				return ch - 'a' + 42;
			}
			if (ch == '!')
			{
				return 70;
			}
			if (ch == '.')
			{
				return 11;
			}
			if (ch == ',')
			{
				return 12;
			}
			if (ch == ':')
			{
				return 13;
			}
			if (ch == '/')
			{
				return 14;
			}
			if (ch == '?')
			{
				return 15;
			}
			if (ch == ' ')
			{
				return 68;
			}
			if (ch == '$')
			{
				return 10;
			}
			if (ch == '\'')
			{
				return 71;
			}
			if (ch == '+')
			{
				return 73;
			}
			if (ch == '-')
			{
				return 74;
			}
			if (ch == '&')
			{
				return 72;
			}
			if (ch == '(')
			{
				return 75;
			}
			if (ch == ')')
			{
				return 76;
			}
			if (ch == '*')
			{
				return 77;
			}
			if (ch == '%')
			{
				return 79;
			}
			if (ch == '"')
			{
				return 69;
			}
			if (ch == '@')
			{
				return 107;
			}
			return ch;
        }
		
		/// <summary>
		/// Uses the region's source width, not the region width that GetTextDimension sums; with no
		/// texture every glyph adds zero.
		/// </summary>
		protected float GetOffsetCoefFromRegion(int region)
		{
			if (m_Tex != null)
			{
				return m_Tex.GetRegionSourceWidth(region);
			}
			return 0;
		}
		
		protected void MaintainLength()
		{
			if ((m_MaxLength > 0) && (m_Text.Length > m_MaxLength))
			{
				// Remove(n) keeps the first n characters, so "SCORE" with a cap of 3 becomes
				// "SCO".
				m_Text = m_Text.Remove(m_MaxLength);
			}
		}
		
		/// <summary>
		/// Example: two glyphs with source width 8 and character width 2 give 32 for right
		/// justification and 16 for centre.
		/// </summary>
		protected void CalcStartOffset()
		{
			m_StartOffset = 0;
			if (m_Justification != eTextJustifyType.Left)
            {
				for (int itr = 0; itr < m_Text.Length; ++itr)
				{
					int region = GetRegionFromChar(m_Text[itr]);
					if (region >= 0)
					{
						m_StartOffset += GetOffsetCoefFromRegion(region) * m_CharWidth;
					}
            	}
				if (m_Justification == eTextJustifyType.Centre)
				{
					m_StartOffset *= 0.5f;
				}
			}
		}
	}
}
