/*
 * Syntax-check hook for MultiText2Text filters; its body is empty, so it accepts any filter and
 * records nothing in checkSyntaxResult.
 */
using DTO;
using DTO.Enums;
using DTO.Helpers;
using System.Windows.Forms;

namespace BL.Transformations
{
    static class MultiText2Text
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
