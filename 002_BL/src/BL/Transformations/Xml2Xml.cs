/*
 * Syntax-check hook for Xml2Xml filters; its body is empty, so it accepts any filter and adds
 * nothing to checkSyntaxResult.
 */
using DotNetRun;
using DTO;
using DTO.Enums;
using DTO.Helpers;
using OfficeOpenXml;
using OfficeOpenXml.Drawing;

namespace BL.Transformations
{
    static class Xml2Xml
    {



        public static void FilterCheckSyntax(
            DTO.Job job,
            DTO.Transformation transformation,
            DTO.Filter filter,
            int idxFilter, 
            DotNetRun.Script.CheckSyntaxResult checkSyntaxResult)
        {

        }
    }
}
