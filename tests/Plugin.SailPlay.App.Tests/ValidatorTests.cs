using System;
using System.Collections.Generic;
using FluentValidation.Results;
using Plugin.SailPlay.App.Validators;
using Xunit;

namespace Plugin.SailPlay.App.Tests
{
    public class ValidatorTests
    {
        private static readonly Dictionary<string, Func<string, ValidationResult>> Validators = new Dictionary<string, Func<string, ValidationResult>>
        {
            ["phone"] = new PhoneValidator().Validate,
            ["country code"] = new PhoneCountryCodeValidator().Validate,
            ["card"] = new CardNumberValidator().Validate,
            ["action promocode"] = new ActionSelectPromocodeValidator().Validate,
            ["bonus link"] = new BonusLinkValidator().Validate,
            ["cashback"] = new CashbackBarcodeValidator().Validate,
            ["checkin"] = new QuickCheckinValidator().Validate,
        };

        [Theory]
        [InlineData("phone", "+79001234567", true)]
        [InlineData("phone", "+44 2071838750", false)]
        [InlineData("phone", "+21012345678", false)]
        [InlineData("country code", "+998", true)]
        [InlineData("country code", "+999", false)]
        [InlineData("card", "1234567890", true)]
        [InlineData("card", "123456789", false)]
        [InlineData("action promocode", "SUMMER\n", true)]
        [InlineData("action promocode", "AB", false)]
        [InlineData("bonus link", "https://premium.mts.ru/b/0a1b2c3d-0a1b-0a1b-0a1b-0a1b2c3d4e5f", true)]
        [InlineData("bonus link", "https://example.com/b/0a1b2c3d-0a1b-0a1b-0a1b-0a1b2c3d4e5f", false)]
        [InlineData("cashback", "@0a1b2c3d-0a1b-0a1b-0a1b-0a1b2c3d4e5f&100", true)]
        [InlineData("cashback", "0a1b2c3d-0a1b-0a1b-0a1b-0a1b2c3d4e5f", false)]
        [InlineData("checkin", "s_p:79001234567", true)]
        [InlineData("checkin", "79001234567", false)]
        public void Validates(string validator, string value, bool valid)
        {
            Assert.Equal(valid, Validators[validator](value).IsValid);
            Assert.False(Validators[validator](null).IsValid);
        }

        [Theory]
        [InlineData("SUMMER", "79001234567", true)]
        [InlineData("WINTER", "79001234567", false)]
        [InlineData("SUMMER", "79990000000", false)]
        public void PromocodeIsAskedOfSailPlay(string promocode, string phone, bool valid)
        {
            Given.Host();
            Assert.Equal(valid, new PromocodeValidator(phone).Validate(promocode).IsValid);
            Assert.False(new PromocodeValidator(phone).Validate(null).IsValid);
        }
    }
}
