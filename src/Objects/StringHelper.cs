/*
 * String utilities: splitting camel case into words, extracting words with anything from an
 * apostrophe onward removed, turning text into URL segments, and trimming that tolerates null.
 */
using Zalrivel.Sitefinity.Utils.Objects.Interfaces;
using System;
using System.Linq;
using System.Text.RegularExpressions;

namespace Zalrivel.Sitefinity.Utils.Objects
{
	public class StringHelper: IStringHelper
	{
		public string ConvertCamelCaseToSentence(string input)
		{
			if (input == null)
			{
				throw new ArgumentNullException("input");
			}

			input = input.Trim();

			// The inner pass puts a space before each run of non-lowercase characters that is not
			// followed by a lowercase letter, and before each character that precedes a lowercase
			// letter; the outer pass collapses repeated spaces. For example, 'myHTMLParser'
			// becomes 'my HTML Parser'.
			return Regex.Replace(
				Regex.Replace(
					input,
					"([^a-z]+(?![a-z]+))|([^a-z][a-z])",
					" $0"
				),
				@"\s{2,}",
				" "
			).Trim();
		}

		public string[] GetWords(string input)
		{
			var matches = Regex.Matches(input, @"\b[\w']*\b");
			// The pattern can match empty strings between word boundaries, and the filter drops
			// those; 'don't' comes out as 'don'.
			var words = matches.Cast<Match>().Where(m => !string.IsNullOrEmpty(m.Value)).Select(m => TrimSuffix(m.Value)).ToArray();

		    return words;
		}

        public string TransformForUrl(string text)
        {
            if (string.IsNullOrWhiteSpace(text))
            {
                return "";
            }
            // Each run of characters other than letters, digits, underscore and - ! $ ' ( ) = @
            // becomes one hyphen before lowercasing, so 'About Us & More' gives 'about-us-more'.
            return Regex.Replace(text.Trim(), @"[^\w\-\!\$\'\(\)\=\@\d_]+", "-").ToLower();
        }

		public string TrimSuffix(string word)
		{
			int apostropheLocation = word.IndexOf('\'');
			
			if (apostropheLocation != -1)
			{
				word = word.Substring(0, apostropheLocation);
			}

			return word;
		}

		public string TryTrim(string stringToTrim, string def = null)
		{
			if (stringToTrim == null)
			{
				return def;
			}

			return stringToTrim.Trim();
		}
	}
}
