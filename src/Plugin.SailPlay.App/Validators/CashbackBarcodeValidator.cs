/*
 * Accepts a cashback barcode only if it contains both '@' and '&' and the part before the first
 * '&' parses as a GUID once every '@' is removed.
 */
using System;
using FluentValidation;

namespace Plugin.SailPlay.App.Validators
{
    public class CashbackBarcodeValidator : AbstractValidator<string>
    {public CashbackBarcodeValidator()
        {
            RuleFor(item => item)
                .Must(ContainsGuid)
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
        /// For example, "@{guid}&amp;rest" becomes "{guid}&amp;rest", and the first segment,
        /// "{guid}", is parsed. A barcode missing either marker fails without any parsing.
        /// </summary>
        private bool ContainsGuid(string barcode)
        {
            var isContainsGuid = false;
            if (barcode.Contains("@") && barcode.Contains("&"))
            {
                barcode = barcode.Replace("@", "");
                isContainsGuid = Guid.TryParse(barcode.Split('&')[0], out _);
            }

            return isContainsGuid;
        }
    }
}
