/*
 * Checks that a string, with any '+' removed, exactly matches a known country calling code. The
 * codes come from an embedded text resource that is read once, when the type is first used, and
 * kept in a static set shared by all instances.
 */
using System.Collections.Generic;
using System.IO;
using FluentValidation;

namespace Plugin.SailPlay.App.Validators
{
    public class PhoneCountryCodeValidator : AbstractValidator<string>
    {
        /// <summary>The country calling codes of ITU-T E.164.</summary>
        private static readonly HashSet<string> CountryCodes = ReadCountryCodes();

        public PhoneCountryCodeValidator()
        {
            RuleFor(item => item)
                .Must(CountryCodes.Contains);
        }

        public new FluentValidation.Results.ValidationResult Validate(string context)
        {
            context = context ?? string.Empty;
            // For example, "+44" is looked up as "44". The match is exact, so longer strings such
            // as a full phone number fail.
            context = context.Replace("+", string.Empty);
            return base.Validate(context);
        }

        private static HashSet<string> ReadCountryCodes()
        {
            var type = typeof(PhoneCountryCodeValidator);
            // If the resource is missing, the stream is null, the reader constructor throws, and
            // the type fails to initialize, so every use then throws.
            using (var reader = new StreamReader(type.Assembly.GetManifestResourceStream($"{type.Namespace}.CountryCodes.txt")))
            {
                // Codes must be separated by spaces or LF. A CR would stay attached to a code, and
                // that code would then never match.
                return new HashSet<string>(reader.ReadToEnd().Split(new[] { ' ', '\n' }, System.StringSplitOptions.RemoveEmptyEntries));
            }
        }
    }
}
