/*
 * Checks that the reflection loader finds both skins of the user-skin class, in property-name
 * order, each as a name and a resource prefix.
 */
using DevExpress.UserSkins;
using Xunit;

namespace DevExpressUserSkins.Tests
{
    public class SkinTests
    {
        [Fact]
        public void SkinLoader_FindsEachSkinWithNameAndPrefix()
        {
            Assert.Equal(new[] { new[] { "calriRa", "calrira." }, new[] { "calriRa_borderless", "calrira_borderless." } },
                SkinList.Program.GetSkins(new TellaNixSkin()));
        }
    }
}
