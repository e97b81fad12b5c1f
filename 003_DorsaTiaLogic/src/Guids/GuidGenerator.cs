/*
 * Creates GUID strings, either plain ones or ones whose text starts with a chosen prefix. A
 * prefixed GUID is found by generating random GUIDs until one fits. A preview splices an edited
 * prefix onto a sample GUID.
 */
using System;
using System.Text.RegularExpressions;

namespace DorsaTia.Logic.Guids
{
    public class GuidGenerator
    {
        public GuidGenerator()
        {
        }

        public string GenerateGuid()
        {
            return Guid.NewGuid().ToString();
        }

        public string GenerateCustomGuid(IGuidPattern pattern)
        {
            // Any other pattern is the literal start that the lowercase GUID text must have. Each
            // extra hex character multiplies the expected tries by 16, which is about 65536 for
            // four.
            if (pattern.Pattern == GuidPattern.NormalGuidPattern)
                return Guid.NewGuid().ToString();

            Guid guidNew;
            
            // new Guids will be generated until if first part is matching the edited start pattern
            do
            {
                guidNew = Guid.NewGuid();
            }
            while (!guidNew.ToString().StartsWith(pattern.Pattern));

            return guidNew.ToString(); 
        }

        const string noMatchMessage = "please enter valid hexadecimal";
        
        public string GenerateCustomGuidExample(string pattern)
        {
            string sampleGuid = GenerateGuid(); // b4fbc7ae-fd3e-4df1-83fe-603c0080a223

            if (IsEditPatternValid(pattern))
            {
                // Example: "ab" plus the sample minus its first two characters keeps the
                // 36-character layout, giving "abfbc7ae-...".
                return pattern + sampleGuid.Remove(0, pattern.Length);
            }

            return noMatchMessage;
        }

        static bool IsMatchingHexRegexPattern(string pattern)
        {
            const string interalPattern = @"^([a-f0-9]){1,4}$";

            var regexInternalValidateHexPattern = new Regex(interalPattern);

            return !string.IsNullOrEmpty(pattern) && regexInternalValidateHexPattern.IsMatch(pattern);
        }

        static bool IsEditPatternValid(string pattern)
        {
            return pattern.Length <= 4 && IsMatchingHexRegexPattern(pattern);
        }
    }
}
