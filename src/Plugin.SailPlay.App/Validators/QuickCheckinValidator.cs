/*
 * Accepts quick check-in input that starts with one of three literal prefixes. Only that leading
 * marker is checked; the rest of the text is not parsed.
 */
using System;
using FluentValidation;
using Newtonsoft.Json;
using Plugin.SailPlay.App.Models;

namespace Plugin.SailPlay.App.Validators
{
    internal class QuickCheckinValidator : AbstractValidator<string>
    {
        public QuickCheckinValidator()
        {
            RuleFor(item => item)
                .Must(BeAValidQuickCheckinJson)
                .NotEmpty()
                .NotNull();
        }

        /// <summary>
        /// Newlines are removed first, so a marker split across lines still matches.
        /// </summary>
        public new FluentValidation.Results.ValidationResult Validate(string context)
        {
            context = context ?? string.Empty;
            context = context.Replace("\n", "");
            return base.Validate(context);
        }

        private bool BeAValidQuickCheckinJson(string json)
        {
            return json.StartsWith("s_p:") || json.StartsWith("s-p:") || json.StartsWith("ы_зЖ");
        }
    }
}
