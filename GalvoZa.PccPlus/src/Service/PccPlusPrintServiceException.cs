/*
 * Exception carrying a numeric code, which Serve logs in parentheses after the message.
 */
using System;

namespace GalvoZa.PccPlus.Service
{
	public class PccPlusPrintServiceException : Exception
	{
		private int m_code;

		public PccPlusPrintServiceException(string aMessage, int aCode) : base(aMessage)
		{
			m_code = aCode;
		}

		public int Code()
		{
			return m_code;
		}
	}
}
