/*
 * Lets managed code get the project that owns a Visual Studio project item, returned as the
 * Project interop interface.
 */
using System;
using System.Runtime.InteropServices;
using System.Reflection;

namespace EnvDTE
{
	/// <summary>
	/// Interop wrapper to <!--see="http://msdn.microsoft.com/en-us/library/envdte.projectitem_interface.aspx"-->EnvDTE.ProjectItem<!--/see--> Interface.
	/// </summary>
	[Guid("0B48100A-473E-433C-AB8F-66B9739AB620"), 
	DefaultMemberAttribute("Name"), 
	TypeIdentifier]
	[ComImport()]
	public interface ProjectItem 
	{
		Project ContainingProject
		{ 
			// The result comes back as a COM interface pointer.
			[DispId(121)]
			[return: MarshalAs(UnmanagedType.Interface)]
			get;
		}
	}
}
