using FluentValidation;

namespace Plugin.SailPlay.App.Validators
{
    public class PhoneCountryCodeValidator : AbstractValidator<string>
    {
        public new FluentValidation.Results.ValidationResult Validate(string context)
        {
            context = context ?? string.Empty;
            context = context.Replace("+", string.Empty);
            return base.Validate(context);
        }
    }
}
