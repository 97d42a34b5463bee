/*
 * Turns a search scoring setting into Azure scoring profile settings. The profile name is copied
 * as is. A semicolon-separated list of Field:Value pairs is reshaped into Field-Value strings.
 * GetScoringProfileParameters is the entry point and calls the private parser only when parameters
 * are present. The parameter list stays null unless at least one well-formed pair was found.
 */
using System;
using System.Collections.Generic;
using ServiceStack;

namespace Telerik.Sitefinity.Search.Impl.AzureSearch
{
    internal class AzureScoringProfileParser
    {
        public AzureSearchScoringSettings GetScoringProfileParameters(SearchScoring scoringSettings)
        {
            // A null setting returns null rather than an empty settings object.
            if (scoringSettings == null) return null;

            AzureSearchScoringSettings scoringProfile = new AzureSearchScoringSettings();
            scoringProfile.ScoringProfileName = scoringSettings.ScoringSetting;
            if (!scoringSettings.ScoringParameters.IsNullOrEmpty())
            {
                var scoringParameters = ParseToAzureScoringProfileParameters(scoringSettings.ScoringParameters);
                if (scoringParameters != null && scoringParameters.Count > 0)
                {
                    scoringProfile.ScoringProfileParameter = new List<String>(scoringParameters);
                }
            }
            return scoringProfile;
        }
        #region Helper methods

        /// <summary>
        /// Parses the string parameters to Azure scoring parameters.
        /// </summary>
        /// <param name="scoringParameters">The scoring parameters.</param>
        /// <returns></returns>
        private IList<string> ParseToAzureScoringProfileParameters(string scoringParameters)
        {
            if (string.IsNullOrEmpty(scoringParameters)) return null;
            List<string> azureParameters = new List<string>();
            // Expected format is:
            // Field1:Value1;Field2:Value2;Field3:Value3
            // converted to
            // Field1-Value1, Field2-Value2, Field3-Value3
            char[] semicolonSeparator = { ';' };
            var splitParameters = scoringParameters.Split(semicolonSeparator, StringSplitOptions.RemoveEmptyEntries);
            foreach (var parameterGroup in splitParameters)
            {
                char[] colonSeparator = new[] { ':' };
                var splitPerGroup = parameterGroup.Split(colonSeparator, StringSplitOptions.RemoveEmptyEntries);
                // Groups that do not split into exactly two non-empty parts are dropped without
                // error: "a:1;b;c:2:3;d: 4;e:" yields "a-1" and "d-4", because "b" and "e:" give
                // one part and "c:2:3" gives three.
                if (splitPerGroup.Length == 2)
                {
                    string azureFormattedParameter = splitPerGroup[0].Trim() + "-" + splitPerGroup[1].Trim();
                    azureParameters.Add(azureFormattedParameter);
                }
            }

            return azureParameters;
        }

        #endregion
    }
}
