/*
 * Turns an enum type into an array of value/description pairs that XAML can bind to, such as the
 * items of a list control. The constructor hands the type to the EnumType setter, which checks it.
 * ProvideValue then walks the enum's values and asks GetDescription for a display text for each
 * one. That text comes from the value's DescriptionAttribute or, if there is none, from the
 * value's name.
 */
using System;
using System.Linq;
using System.Windows.Markup;
using System.ComponentModel;

namespace galviTor
{
    public class EnumerationExtension : MarkupExtension
    {
        private Type _enumType;

        public EnumerationExtension(Type enumType)
        {
            if (enumType == null)
                throw new ArgumentNullException("enumType");

            EnumType = enumType;
        }

        public Type EnumType
        {
            get { return _enumType; }
            private set
            {
                if (_enumType == value)
                    return;

                // A nullable enum type such as Nullable<Color> is reduced to Color, so nullable
                // enum properties can pass the IsEnum check.
                var enumType = Nullable.GetUnderlyingType(value) ?? value;

                if (enumType.IsEnum == false)
                    throw new ArgumentException("Type must be an Enum.");

                _enumType = enumType;
            }
        }

        public override object ProvideValue(IServiceProvider serviceProvider)
        {
            // The serviceProvider is not consulted, and entries come out in the order
            // Enum.GetValues returns them.
            return Enum.GetValues(EnumType)
                .Cast<object>()
                .Select(enumValue => new EnumerationMember
                {
                    Value = enumValue,
                    Description = GetDescription(enumValue)
                })
                .ToArray();
        }

        /// <summary>
        /// вспомогательный клас
        /// </summary>
        public class EnumerationMember
        {
            public string Description { get; set; }
            public object Value { get; set; }
        }

        private string GetDescription(object enumValue)
        {
            // The value's name is used to look up the matching public static field of the enum,
            // which is where the attribute sits.
            var descriptionAttribute = EnumType
                .GetField(enumValue.ToString())
                .GetCustomAttributes(typeof(DescriptionAttribute), false)
                .FirstOrDefault() as DescriptionAttribute;

            return descriptionAttribute != null
                ? descriptionAttribute.Description
                : enumValue.ToString();
        }
    }
}
