/*
 * Lets managed code read a Visual Studio project's unique name through COM, matching the native
 * interface by its GUID.
 */
using System;
using System.Runtime.InteropServices;
using System.Reflection;

namespace EnvDTE
{
	/// <summary>
	/// Interop wrapper to <!--see="http://msdn.microsoft.com/en-us/library/envdte.project_interface(VS.80).aspx"-->EnvDTE.Project<!--/see--> Interface
	/// </summary>
	[Guid("866311E6-C887-4143-9833-645F5B93F6F1"), 
	DefaultMemberAttribute("Name"), 
	TypeIdentifier]
	[ComImport()]
	public interface Project
	{
		string UniqueName
		{ 
			// Dispatch ID selects the COM getter.
			[DispId(204)]
			[return: MarshalAs(UnmanagedType.BStr)] 
			get;
		}
	}
}
