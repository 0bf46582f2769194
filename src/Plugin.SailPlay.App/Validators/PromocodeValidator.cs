/*
 * Accepts a promocode of 3 to 30 characters that the promocode helper reports as Applied. The
 * optional phone given to the constructor is passed to that check.
 */
using FluentValidation;
using Plugin.SailPlay.App.Helpers;

namespace Plugin.SailPlay.App.Validators
{
    public class PromocodeValidator : AbstractValidator<string>
    {
        private readonly string _phone;
        public PromocodeValidator(string phone = null)
        {
            _phone = phone;
            // The Must check comes first, and every rule runs, so the helper is called even for
            // empty or wrongly sized input.
            RuleFor(item => item)
                .Must(BeAValidPromocode)
                .Length(3, 30)
                .NotEmpty()
                .NotNull();
        }

        public new FluentValidation.Results.ValidationResult Validate(string context)
        {
            context = context ?? string.Empty;
            context = context.Replace("\n", "");
            return base.Validate(context);
        }

        /// <summary>
        /// Any status other than Applied fails validation, including a null phone if the helper
        /// rejects it.
        /// </summary>
        private bool BeAValidPromocode(string promocode)
        {
            return PromocodeHelper.CheckPromocode(promocode, _phone) == PromocodeHelper.PromocodeStatus.Applied;
        }
    }
}
