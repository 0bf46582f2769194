using System;
using Plugin.SailPlay.App.Validators;
using Xunit;

namespace Plugin.SailPlay.App.Tests
{
	public class ValidatorTests
	{
		[Theory]
		[InlineData(typeof(PhoneValidator), "+79001234567", "+21012345678")]
		[InlineData(typeof(PhoneCountryCodeValidator), "+998", "+999")]
		[InlineData(typeof(CardNumberValidator), "1234567890", "123456789")]
		[InlineData(typeof(ActionSelectPromocodeValidator), "SUMMER\n", "AB")]
		[InlineData(typeof(BonusLinkValidator), "https://premium.mts.ru/b/0a1b2c3d-0a1b-0a1b-0a1b-0a1b2c3d4e5f", "https://mts.ru/b/0a1b2c3d-0a1b-0a1b-0a1b-0a1b2c3d4e5f")]
		[InlineData(typeof(CashbackBarcodeValidator), "@0a1b2c3d-0a1b-0a1b-0a1b-0a1b2c3d4e5f&100", "0a1b2c3d-0a1b-0a1b-0a1b-0a1b2c3d4e5f")]
		[InlineData(typeof(QuickCheckinValidator), "s_p:79001234567", "79001234567")]
		public void ValidatesWhatTheCashierEnters(Type type, string valid, string invalid)
		{
			// Through dynamic, Validate is bound at run time, so each listed type needs a
			// parameterless constructor and a Validate(string) whose result has IsValid.
			dynamic validator = Activator.CreateInstance(type);
			Assert.True(validator.Validate(valid).IsValid);
			Assert.False(validator.Validate(invalid).IsValid);
			Assert.False(validator.Validate((string)null).IsValid);
		}

		[Theory]
		[InlineData("SUMMER", "79001234567", true)]
		[InlineData("WINTER", "79001234567", false)]
		[InlineData("SUMMER", "79990000000", false)]
		public void APromocodeIsAskedOfSailPlay(string promocode, string phone, bool valid)
		{
			PluginTests.Given();
			Assert.Equal(valid, new PromocodeValidator(phone).Validate(promocode).IsValid);
		}
	}
}
