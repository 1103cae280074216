/*
 * Printer name stored in a public field so XmlSerializer writes it as the Name attribute.
 */
using System;
using System.Xml.Serialization;

namespace GalvoZa.PccPlus.Core
{
	public class Printer
	{
		[XmlAttribute("Name")]
		public string m_name;

		public Printer()
		{}

		public Printer(string aName)
		{
			Name(aName);
		}

		public string Name()
		{
			return m_name;
		}

		public void Name(string aString)
		{
			m_name = aString;
		}
	}
}
