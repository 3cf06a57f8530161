/*
 * Turns the stored integer of an enum column into the abbreviations of its matching members. The
 * result is a string array or a "; "-joined string, depending on the accessor's return type. An
 * accessor typed as an enum gets the raw value, and null stays null.
 */
using System.Data.Linq;
using DraveVo.Data.Accessors;
using DraveVo.In.ProteomeDiscoverer.ORM.Model.Result;

namespace DraveVo.In.ProteomeDiscoverer.ORM.Transformers;

public class EnumValueTransformer : ValueTransformer
{
   private const string separator = "; ";
   private readonly EnumDataType enumDataType;

   public EnumValueTransformer(DataAccessor dataAccessor, EnumDataType enumDataType)
      : base(dataAccessor)
   {
      this.enumDataType = enumDataType;
      dataAccessor.Keys = enumDataType.Values.Select(v => v.Abbreviation).ToArray();
   }

   protected override object Transform(object value)
   {
      if (value == null)
         return null;

      if (Accessor.ReturnType.IsEnum)
         return value;

      var integer = Convert.ToInt32(value);
      var abbreviations = enumDataType.Values
         .Where(v => HasFlag(v.Value, integer))
         .Select(v => v.Abbreviation);

      if (Accessor.ReturnType == typeof(string[]))
         return abbreviations.ToArray();

      return string.Join(separator, abbreviations);
   }

   /// <summary>
   /// For a flags enum, nonzero members match when all their bits are set. For example, with
   /// members A=1, B=2 and C=4, a stored 5 matches A and C, giving "A; C". Zero members, and
   /// members of non-flags enums, match only by equality.
   /// </summary>
   private bool HasFlag(int enumValue, int flagValue)
   {
      if (enumDataType.IsFlagsEnum && enumValue != 0)
         return (flagValue & enumValue) == enumValue;

      return flagValue == enumValue;
   }
}
