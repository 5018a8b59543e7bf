/*
 * Runs the Twitter-to-database step as a separate script. AsyncRun builds a DotNetRun.Script from
 * the Twitter2Database.cs and DotNetRun.cs library sources under the app directory, with default
 * namespace BL and the transformation id as a parameter. It executes the script with the work
 * directory preserved and returns the run log as text. FilterCheckSyntax has an empty body and
 * checks nothing.
 */
using DTO;
using DTO.Helpers;
using System;
using System.IO.Compression;
using System.Linq;

namespace BL.Transformations
{
    [global::System.Runtime.InteropServices.ComVisible(false)]
    public static class Twitter2Database
    {

        public static string AsyncRun(
            JobPermission jobPermission,
            Common.ExceptionHandler handleExceptionByContextProvider,
            DTO.Transformation transformation)
        {
            // The id is passed as text under the name transformationId.
            DotNetRun.Parameter[] includedParameters = new DotNetRun.Parameter[]
            {
                    new DotNetRun.Parameter ( "transformationId" , transformation.Id.ToString(), "", false )
            };


            var source = transformation.Sources.FirstOrDefault();
            // First() throws when no job source shares the TwitterAccountId of the
            // transformation's first source.
            var s2 = jobPermission.Job.Sources.Where(src => src.TwitterAccountId.Equals(source.TwitterAccountId)).First();

            var pathCsLibraryDotNetRun = Common.AppDirectory + "\\CsLibrary\\BL\\DotNetRun.cs";


            var csFiles = new string[] {
                Common.AppDirectory
                    + $"\\ExternalLibrary\\CSLibrary\\BL\\{typeof(Twitter2Database).Name}.cs",
                pathCsLibraryDotNetRun
            };

            var s = new DotNetRun.Script(
                handleExceptionByContextProvider,
                null /*progress*/,
                sourcePaths: csFiles,
                includedParameters: includedParameters,
                defaultNamespace: "BL",
                token: default,
                fwVersion: Common.FwVersion
                );

            var returnPath = s.Execute(out string[] output, out string logAsString, preserveWorkDir:true);

            return logAsString;
        }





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
