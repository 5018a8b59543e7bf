using System.Collections.Generic;
using System.Runtime.InteropServices;
using DTO.Enums;

namespace BL
{
	/// <summary>
	/// TransformationDefs are not going to be changed at runtime, so we only need a limited set of methods here. 
	/// </summary>
	[ComVisible(false)]
	public abstract class TransformationDef
	{
		/// <param name="transformationDefAsEnum"></param>
		/// <returns>A DTO.TransformationDef</returns>
		public static DTO.TransformationDef GetByNameAsEnum(DTO.Enums.TransformationDefName transformationDefAsEnum)
		{
			// The lookup key is the enum member's name, so database names must match the enum
			// names exactly.
			return DAL.TransformationDef.GetByName(transformationDefAsEnum.ToString());
		}

		/// <returns>A List of DTO.TransformationDef</returns>
		public static List<DTO.TransformationDef> GetAllOrderByName()
		{
			return DAL.TransformationDef.GetAllOrderByName();
		}
	}
}
