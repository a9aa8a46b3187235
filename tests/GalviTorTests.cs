using System;
using System.Linq;
using galviTor;
using sybeTec_Classes;
using Xunit;

namespace sybeTec.Tests
{
    /// <summary>Части galviTor, которые работают без WPF</summary>
    public class GalviTorTests
    {
        [Fact]
        public void EnumComboListsTheMembersOfANullableEnumWithTheirDescriptions()
        {
            var Members = (EnumerationExtension.EnumerationMember[])new EnumerationExtension(typeof(eIBTypes?)).ProvideValue(null);
            Assert.Equal(Enum.GetValues(typeof(eIBTypes)).Cast<object>(), Members.Select(m => m.Value));
            Assert.Equal("Файловая", Members[0].Description);
        }
    }
}
