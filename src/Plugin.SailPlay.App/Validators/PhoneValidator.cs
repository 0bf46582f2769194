/*
 * Accepts a phone number of 11 or 12 characters, with '+' removed, whose leading digits form a
 * known country calling code.
 */
using FluentValidation;

namespace Plugin.SailPlay.App.Validators
{
    public class PhoneValidator : AbstractValidator<string>
    {
        public PhoneValidator()
        {
            RuleFor(item => item)
                .Length(11, 12)
                .NotEmpty()
                .NotNull()
                .Must(CheckRealCountryCode);
        }

        public new FluentValidation.Results.ValidationResult Validate(string context)
        {
            context = context ?? string.Empty;
            context = context.Replace("+", string.Empty);
            return base.Validate(context);
        }

        /// <summary>
        /// Tries prefixes of length 4, 3, 2 and 1 in turn and passes on the first one found in the
        /// code list. For example, a value starting with "7" passes at the one-character step at
        /// the latest, if "7" is listed.
        /// </summary>
        private bool CheckRealCountryCode(string value)
        {
            // Every rule runs even when the length rule fails, so this guard keeps Substring from
            // throwing on short input.
            if (value.Length <= 4)
            {
                return false;
            }

            // A new instance per call is cheap because the code set is static and read only once.
            var validator = new PhoneCountryCodeValidator();

            if (validator.Validate(value.Substring(0, 4)).IsValid)
            {
                return true;
            }

            if (validator.Validate(value.Substring(0, 3)).IsValid)
            {
                return true;
            }

            if (validator.Validate(value.Substring(0, 2)).IsValid)
            {
                return true;
            }

            if (validator.Validate(value.Substring(0, 1)).IsValid)
            {
                return true;
            }

            return false;
        }
    }
}
