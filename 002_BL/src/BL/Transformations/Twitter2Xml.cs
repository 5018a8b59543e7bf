/*
 * Runs a transformation that reads Twitter data into XML. Process has the same flow as the other
 * transformations: validate, create the destination folder, skip if the target exists and
 * overwriting is off, then clean the destination and process the single source. Validate checks
 * the source's Twitter account against stored accounts and against other enabled jobs, then checks
 * the properties of a TwitterSearch or TwitterHomeTimeLine filter. All errors are collected as
 * lines in one StringBuilder, so a single call reports every problem at once rather than stopping
 * at the first.
 */
using System;
using System.Text;
using Cylerio.CommonLibrary.Extensions;
using System.Text.RegularExpressions;
using DTO;
using DTO.Enums;
using CalvoMex;
using System.Linq;

namespace BL.Transformations
{
    internal static class Twitter2Xml
    {
        internal static void Process(DTO.Job dtoJob, DTO.Transformation dtoTransformation, System.Threading.CancellationToken token, bool overwriteTarget)
        {
            // Validate reads Twitter accounts and every enabled job from storage, so each Process
            // call pays for those lookups before any work starts.
            if (Validate(dtoTransformation).IsNullOrBlanc()) // If validation ok
            {
                // Create Destination folders
                Transformation.CreateDestinationFolder(dtoTransformation);

                // Process source
                if (!overwriteTarget && Common.TargetExists(dtoTransformation))
                {
                    // The destination folder already exists at this point, even though the run is
                    // skipped.
                    dtoTransformation.StatusAsEnum = TfStatus.Skipped; // Notify the caller that we skipped this transformation
                    dtoTransformation.StatusInfo = "skipped"; // Notify the caller that we skipped this transformation
                    return;    // Don't do anything
                }
                else
                {
                    // Checks result, sets states. 
                    Transformation.CleanDestinationFolder(dtoTransformation);

                    // Validate guarantees exactly one source, so Sources[0] is that source.
                    var mySourceProcessor = new Action<DTO.Transformation, DTO.Source, System.Threading.CancellationToken>(SourceProcessor.ProcessSource);
                    mySourceProcessor(dtoTransformation, dtoTransformation.Sources[0], token);
                }
            }
        }

        /// <summary>
        /// Like the other validators, this one sets the Invalid status when it finds errors.
        /// </summary>
        internal static string Validate(DTO.Transformation transformation)
        {
            StringBuilder sb = new StringBuilder();
            sb.Append(Transformation.ValidateFileDestination(transformation, false));

            // The account checks inside the else branch run only when there is exactly one source.
            // With zero or several sources, only the count error is reported for sources.
            if (transformation.Sources.Count == 0)
                sb.AppendLine("No source specified");
            else
            if (transformation.Sources.Count > 1)
                sb.AppendLine("Only one source allowed");
            else
            {
                DTO.Source theSource = transformation.Sources[0];
                // The account id is nullable. The null check comes first so that the int cast
                // below never sees null.
                if (theSource.TwitterAccountId == null)
                    sb.AppendLine("No Twitter account specified");
                else
                {
                    // An id that does not resolve to a stored account is reported, and the in-use
                    // check then runs only for an existing account.
                    if (TwitterAccount.GetById((int)theSource.TwitterAccountId) == null)
                        sb.AppendLine("Invalid Twitter account (unknown");
                    else
                        sb.Append(ValidateAccountNotInUse(transformation, theSource));
                }
            }

            // Filters
            if (transformation.Filters.Count == 0)
                sb.AppendLine("No filter specified");
            else
            if (transformation.Filters.Count > 1)
                sb.AppendLine("Only one filter allowed");
            else
            {
                // As in the other validators, a non-empty repair report is added to sb, which
                // makes this run Invalid. The property checks below run only when nothing was
                // repaired.
                string repairResult = Transformation.RepairFilters(transformation);
                if (!repairResult.IsNullOrBlanc())
                {
                    sb.AppendLine("Repaired: ");
                    sb.AppendLine(repairResult);
                }
                else
                {
                    // Only the TwitterSearch and TwitterHomeTimeLine filter types get property
                    // checks. A single filter of another type adds no errors.
                    DTO.Filter f = transformation.Filters[0];
                    if (f.FilterDefNameAsEnum == FilterDefName.TwitterSearch)
                    {
                        // Text fields default to "" so that the regex checks below accept a
                        // missing value as empty. sMaxCount and sMaxAge stay null and are handled
                        // by TryParse and IsNullOrBlanc instead.
                        string outputType = f.GetPropertyByEnum(PropertyDefName.TwitterOutputFormat).PropertyValue ?? "";
                        string sMaxCount = f.GetPropertyByEnum(PropertyDefName.TwitterMaxCount).PropertyValue;
                        string sMaxAge = f.GetPropertyByEnum(PropertyDefName.TwitterAge).PropertyValue;

                        string wordsAll = f.GetPropertyByEnum(PropertyDefName.TwitterAllWords).PropertyValue ?? "";
                        string wordsAny = f.GetPropertyByEnum(PropertyDefName.TwitterAnyWord).PropertyValue ?? "";
                        string phrase = f.GetPropertyByEnum(PropertyDefName.TwitterExactPhrase).PropertyValue ?? "";
                        string wordsNone = f.GetPropertyByEnum(PropertyDefName.TwitterExcludeWords).PropertyValue ?? "";
                        string from = f.GetPropertyByEnum(PropertyDefName.TwitterFromAccounts).PropertyValue ?? "";
                        string geoCode = f.GetPropertyByEnum(PropertyDefName.TwitterGeoCode).PropertyValue ?? "";
                        string hashtags = f.GetPropertyByEnum(PropertyDefName.TwitterHashTags).PropertyValue ?? "";
                        string lang = f.GetPropertyByEnum(PropertyDefName.TwitterLanguage).PropertyValue ?? "";
                        string mentioned = f.GetPropertyByEnum(PropertyDefName.TwitterMentionedAccounts).PropertyValue ?? "";
                        // A null property value counts as false here, while the string fields above
                        // default to "".
                        bool includeNegative = "true".Equals(f.GetPropertyByEnum(PropertyDefName.TwitterNegative).PropertyValue, System.StringComparison.InvariantCultureIgnoreCase);
                        bool includePositive = "true".Equals(f.GetPropertyByEnum(PropertyDefName.TwitterPositive).PropertyValue, System.StringComparison.InvariantCultureIgnoreCase);
                        bool filterQuestion = "true".Equals(f.GetPropertyByEnum(PropertyDefName.TwitterQuestion).PropertyValue, System.StringComparison.InvariantCultureIgnoreCase);
                        bool includeRetweets = "true".Equals(f.GetPropertyByEnum(PropertyDefName.TwitterRetweets).PropertyValue, System.StringComparison.InvariantCultureIgnoreCase);
                        bool includeReplies = "true".Equals(f.GetPropertyByEnum(PropertyDefName.TwitterReplies).PropertyValue, System.StringComparison.InvariantCultureIgnoreCase);
                        string replyTo = f.GetPropertyByEnum(PropertyDefName.TwitterToAccounts).PropertyValue ?? "";

                        // Only letters, numbers, underscore
                        Regex r = new Regex("^(\\s*|(\\s*[a-z0-9_]+(\\s+[a-z0-9_]+)*\\s*))$", RegexOptions.IgnoreCase);

                        int i = 0;
                        // Max count is required. A null or non-numeric value fails TryParse, and a
                        // parsed value must lie in 1..Search.SearchTweetsMaxCount. For example,
                        // "0" fails the lower bound.
                        if (!int.TryParse(sMaxCount, out i) || i < 1 || i > Search.SearchTweetsMaxCount) sb.AppendLine("Invalid value in max count (must be 1 to " + Search.SearchTweetsMaxCount+ ")");

                        // Max age is optional: a blank value skips the check entirely.
                        if (!sMaxAge.IsNullOrBlanc())
                        {
                            int iMaxAge = 0;
                            // A filled-in max age must parse and lie within 1 to 100. For example,
                            // "30" passes, while "0" or "150" adds the error line.
                            if (!int.TryParse(sMaxAge, out iMaxAge) || iMaxAge < 1 || iMaxAge > 100) sb.AppendLine("Invalid value in max age (must be 1 to 100, or empty)");
                        }
                                                                        
                        // Pattern r accepts blank input, or words made of letters, digits and
                        // underscores separated by whitespace. For example, "foo bar_1" passes,
                        // while "foo,bar" and "#tag" fail.
                        if (!r.IsMatch(wordsAll)) sb.AppendLine("Invalid value in All words: use alfanumeric characters only; use spaces to separate words");
                        if (!r.IsMatch(wordsAny)) sb.AppendLine("Invalid value in Any word: use alfanumeric characters only; use spaces to separate words");
                        // No validation on phrase, it's just a phrase
                        if (!r.IsMatch(wordsNone)) sb.AppendLine("Invalid value in Exclude words: use alfanumeric characters only; use spaces to separate words");
                        if (!r.IsMatch(from)) sb.AppendLine("Invalid value in From these accounts: use alfanumeric characters only; use spaces to separate accounts");

                        // Format: 50.937256,5.796876,20km
                        Regex rGeoCode = new Regex("^(\\s*|(-?[0-9]{1,3}\\.[0-9]{1,6},-?[0-9]{1,3}\\.[0-9]{1,6},[0-9]+(km|mi)))$", RegexOptions.IgnoreCase);
                        // The geocode must be empty, or latitude,longitude,radius with no spaces.
                        // Each coordinate needs 1 to 3 integer digits, a decimal point and 1 to 6
                        // decimals, and the radius is an integer plus km or mi. So "50,5,20km"
                        // fails because it has no decimals.
                        if (!rGeoCode.IsMatch(geoCode)) sb.AppendLine("Invalid value in Geocode: valid value is e.g.: '50.937256,5.796876,20km'");
                        
                        // Because pattern r rejects '#', hashtags must be entered without the
                        // leading '#'.
                        if (!r.IsMatch(hashtags)) sb.AppendLine("Invalid value in Hash tags: use alfanumeric characters only; use spaces to separate hashtags");
                        Regex rLang = new Regex("^(\\s*|([a-z]{2}(-[a-z]{2})?))$", RegexOptions.IgnoreCase);
                        // Language must be blank or two letters with an optional "-xx" part. For
                        // example, "en" and "en-us" pass, while "eng" fails.
                        if (!rLang.IsMatch(lang)) sb.AppendLine("Invalid value in language code. Format is xx or xx-xx");
                        if (!r.IsMatch(mentioned)) sb.AppendLine("Invalid value in Mentioning these accounts: use alfanumeric characters only; use spaces to separate accounts");
                        XmlOutputFormat of;
                        // The parse ignores case, and an empty output type fails it, since the
                        // field defaulted to "".
                        if (!Enum.TryParse(outputType, true, out of)) sb.AppendLine("Invalid value in Output type: enter 'json', 'rss' or 'atom'");
                        if (!r.IsMatch(replyTo)) sb.AppendLine("Invalid value in To these accounts: use alfanumeric characters only; use spaces to separate accounts");

                        // Geocode, language and exclude words do not count as search terms. A
                        // filter with only a geocode or only excluded words is therefore reported
                        // as empty.
                        if (wordsAll.IsNullOrBlanc() &&
                            wordsAny.IsNullOrBlanc() &&
                            phrase.IsNullOrBlanc() &&
                            from.IsNullOrBlanc() &&
                            replyTo.IsNullOrBlanc() &&
                            hashtags.IsNullOrBlanc() &&
                            mentioned.IsNullOrBlanc()
                            )
                                sb.AppendLine("Search is empty. Enter one or more words or accounts to search for.");
                    }
                    else
                    if (f.FilterDefNameAsEnum == FilterDefName.TwitterHomeTimeLine)
                    {
                        // The home timeline filter checks only max count and output type, with its
                        // own upper bound for max count.
                        string outputType = f.GetPropertyByEnum(PropertyDefName.TwitterOutputFormat).PropertyValue ?? "";
                        string sMaxCount = f.GetPropertyByEnum(PropertyDefName.TwitterMaxCount).PropertyValue;
                        bool includeReplies = "true".Equals(f.GetPropertyByEnum(PropertyDefName.TwitterReplies).PropertyValue, System.StringComparison.InvariantCultureIgnoreCase);

                        // Only letters, numbers, underscore
                        Regex r = new Regex("^(\\s*|(\\s*[a-z0-9_]+(\\s+[a-z0-9_]+)*\\s*))$", RegexOptions.IgnoreCase);

                        int i = 0;
                        // Here the upper limit is one more than Search.SearchTweetsMaxCount2, and
                        // the message shows that same figure.
                        if (!int.TryParse(sMaxCount, out i) || i < 1 || (i > Search.SearchTweetsMaxCount2 + 1)) sb.AppendLine("Invalid value in max count (must be 1 to " + (Search.SearchTweetsMaxCount2 + 1) + ")");

                        XmlOutputFormat of;
                        if (!Enum.TryParse(outputType, true, out of)) sb.AppendLine("Invalid value in Output type: enter 'json', 'rss' or 'atom'");
                    }
                }
            }

            // Result
            if (sb.Length > 0)
            {
                transformation.StatusAsEnum = TfStatus.Invalid;
                transformation.StatusInfo = sb.ToString();
                // The header and the error lines are returned together, and StatusInfo keeps the
                // lines alone.
                return "Transformation [" + transformation.TransformationName + "] has errors:" + Environment.NewLine + sb.ToString();
            }
            else
                return "";
        }

        /// <summary>
        /// One Twitter account may feed only one TwitterToDatabase transformation among the other
        /// enabled jobs; one error line is added per conflicting transformation.
        /// </summary>
        internal static string ValidateAccountNotInUse(DTO.Transformation transformation, DTO.Source theSource)
        {
            StringBuilder sb = new StringBuilder();
            // The current job is excluded by id, so other transformations within the same job are
            // never checked for the same account.
            var allJobs = Job.GetAllEnabled(Int32.MaxValue).Where(j => j.Id != transformation.JobId); // Get all enabled jobs except the current job
            foreach (DTO.Job j in allJobs)
            {
                // Only TwitterToDatabase transformations count as users of an account here.
                // Twitter-to-XML transformations in other jobs do not conflict.
                var allTransformations = j.Transformations.Where(t => t.TransformationDef.TransformationDefNameAsEnum == TransformationDefName.TwitterToDatabase);
                foreach (DTO.Transformation t in allTransformations)
                {
                    // The message names the job, not the transformation, so a job with two
                    // matching transformations produces the same line twice.
                    if (Transformation.GetSources(t, 0, t.DataChangedDetector).Exists(s => s.TwitterAccountId == theSource.TwitterAccountId))
                        sb.AppendLine("This Twitter account is already in use (see job: " + j.JobName + ")");
                }
            }
            // With no conflict this returns "", and appending it leaves the caller's error text
            // unchanged.
            return sb.ToString();
        }
    }
}
