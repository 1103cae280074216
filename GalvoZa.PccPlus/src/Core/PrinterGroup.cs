/*
 * Holds a named, XML-serializable group of printers whose list order sets their priority. Moving a
 * printer up or down shifts it one place. GetAvailablePrinter walks that order, returning the
 * printer after the last one used.
 */
using System;
using System.Collections;
using System.Xml.Serialization;

namespace GalvoZa.PccPlus.Core
{
	public class PrinterGroup
	{
		/// <summary>
		/// These fields are public so XmlSerializer can read and write them; the parameterless
		/// constructor exists for the same reason.
		/// </summary>
		[XmlAttribute("Name")]
		public string m_label;

		[XmlAttribute("GroupID")]
		public string m_groupId;

		[XmlArray("Printers")]
		[XmlArrayItem("Printer", typeof(Printer))]
		public ArrayList m_printers = new ArrayList();

		public PrinterGroup()
		{}

		public PrinterGroup(string aLabel, string anId)
		{
			Label(aLabel);
			GroupId(anId);
		}


		public void RemovePrinter(Printer aPrinter)
		{
			m_printers.Remove(aPrinter);
		}

		public void DecreasePriority(Printer aPrinter)
		{
			int location = m_printers.IndexOf(aPrinter);
			m_printers.Remove(aPrinter);
			// Moves the printer one place later: for [A,B,C], B at index 1 is removed giving
			// [A,C], then inserted at min(2,2)=2 giving [A,C,B]; a last printer stays last.
			m_printers.Insert(Math.Min(location+1, m_printers.Count), aPrinter);
		}

		public void IncreasePriority(Printer aPrinter)
		{
			int location = m_printers.IndexOf(aPrinter);
			m_printers.Remove(aPrinter);
			// Moves the printer one place earlier: for [A,B,C], B goes to index 0 giving [B,A,C];
			// a first printer stays first.
			m_printers.Insert(Math.Max(location-1, 0), aPrinter);
		}
		public void AddPrinter(Printer aPrinter)
		{
			m_printers.Add(aPrinter);
		}

		public ArrayList Printers()
		{
			return m_printers;
		}

		public void Label(string aString)
		{
			m_label = aString;
		}

		public string Label()
		{
			return m_label;
		}

		public string GroupId() 
		{
			return m_groupId;
		}
		public void GroupId(string aString)
		{
			m_groupId = aString;
		}

		public Printer GetAvailablePrinter(Printer lastPrinterUsed)
		{
			// A null or unlisted printer gives index -1, so the first printer is returned; after
			// the last printer, or with no printers, the result is null.
			int curPrinterIndex = Printers().IndexOf(lastPrinterUsed);
			int possibleIndex = curPrinterIndex + 1;
			if (Printers().Count > possibleIndex)
				return Printers()[possibleIndex] as Printer;
			return null;
		}
	}
}
