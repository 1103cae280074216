/*
 * Base plug-in type; CreatePlugIn returns it when no named subtype resolves.
 */
using System;

namespace GalvoZa.PccPlus.Core
{
	public class PccTemplatePlugIn
	{
	}
}
