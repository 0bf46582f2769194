/*
 * Accepts a card number of exactly ten characters. Only the length is checked, not which
 * characters are used.
 */
using FluentValidation;

namespace Plugin.SailPlay.App.Validators
{
    public class CardNumberValidator : AbstractValidator<string>
    {
        public CardNumberValidator()
        {
            RuleFor(item => item)
                .Length(10)
                .NotEmpty()
                .NotNull();
        }

        /// <summary>
        /// Unlike the sibling validators, this one doesn't strip newlines, so a trailing newline
        /// counts toward the ten characters.
        /// </summary>
        public new FluentValidation.Results.ValidationResult Validate(string context)
        {
            context = context ?? string.Empty;

            return base.Validate(context);
        }
    }
}
