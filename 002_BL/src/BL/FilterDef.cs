namespace BL
{
    [System.Runtime.InteropServices.ComVisible(false)]
    public abstract class FilterDef
    {
        ///<summary>Gets a filter definition by a specific fiter definition name.</summary>
        ///<param name="filterDefName">Name of the filter definition.</param>
        ///<returns>A <see cref="DTO.FilterDef"/>.</returns>
        public static DTO.FilterDef GetByFilterDefName(string filterDefName)
        {
            return DAL.FilterDef.GetByFilterDefName(filterDefName);
        }

        ///<summary>Gets a filter definition by a specific fiter definition name.</summary>
        ///<param name="filterDefName">Name of the filter definition.</param>
        ///<returns>A <see cref="DTO.FilterDef"/>.</returns>
        public static DTO.FilterDef GetByFilterDefNameAsEnum(DTO.Enums.FilterDefName filterDefName)
        {
            return DAL.FilterDef.GetByFilterDefName(filterDefName.ToString());
        }


    }
}
