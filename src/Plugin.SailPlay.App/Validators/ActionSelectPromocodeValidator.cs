/*
 * Checks that an action promocode is 3 to 30 characters long once newlines are removed. For
 * example, "AB\nC" becomes "ABC" and passes.
 */
using FluentValidation;

namespace Plugin.SailPlay.App.Validators
{
    public class ActionSelectPromocodeValidator : AbstractValidator<string>
    {
        public ActionSelectPromocodeValidator()
        {
            RuleFor(item => item)
                .Length(3, 30)
                .NotEmpty()
                .NotNull();
        }

        /// <summary>
        /// Hides the base Validate with `new`, so the null and newline handling applies only when
        /// the call is made through this concrete type.
        /// </summary>
        public new FluentValidation.Results.ValidationResult Validate(string context)
        {
            context = context ?? string.Empty;
            context = context.Replace("\n", "");
            return base.Validate(context);
        }
    }
}
