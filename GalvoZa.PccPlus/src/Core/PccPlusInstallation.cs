/*
 * Resolves folders under an installation root and creates the template plug-in.
 */
using System;
using System.IO;
using System.Reflection;

namespace GalvoZa.PccPlus.Core
{
	public class PccPlusInstallation
	{
		private string m_folder;

		public PccPlusInstallation(string aFolder)
		{
			m_folder = aFolder;
		}

		public string TemplatesPath()
		{
			return Path.Combine(m_folder, "Templates");
		}

		public string ResourcePath()
		{
			return Path.Combine(m_folder, "Resources");
		}

		/// <summary>
		/// Tries the names in order and returns the first one naming a PccTemplatePlugIn type in
		/// any loaded assembly; with no match, or an empty list, a plain PccTemplatePlugIn is
		/// returned.
		/// </summary>
		public PccTemplatePlugIn CreatePlugIn(string[] plugInNames)
		{
			foreach (string name in plugInNames)
			{
				foreach (Assembly assembly in AppDomain.CurrentDomain.GetAssemblies())
				{
					Type type = assembly.GetType(name);
					if (type != null && typeof(PccTemplatePlugIn).IsAssignableFrom(type))
						return (PccTemplatePlugIn)Activator.CreateInstance(type);
				}
			}
			return new PccTemplatePlugIn();
		}
	}
}
