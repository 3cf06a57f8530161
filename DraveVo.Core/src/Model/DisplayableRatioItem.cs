/*
 * Base class for a ratio between two displayable items of the same kind. The constructor stores
 * both sides and then builds a display name and a key from them.
 */
namespace DraveVo.Core.Model
{
    public abstract class DisplayableRatioItem<T> : IDisplayableRatioItem<T> where T : IDisplayableItemBase
    {
        protected DisplayableRatioItem(T numerator, T denominator, string displayName)
        {
            Numerator = numerator;
            Denominator = denominator;
            
            // Numerator and Denominator must be assigned before this line, because the fallback
            // name reads their DisplayName. For example, A and B give "(A) / (B)".
            DisplayName = displayName ?? GetDisplayNameFromConstituents();
            // The key is the tuple hash written as text, so the same pair always gives the same
            // key. ResetKeyTo can replace it later.
            Key = (numerator, denominator).GetHashCode().ToString();
        }
        
        public string Key { get; private set; }
        
        public virtual void ResetKeyTo(string key) => Key = key;
        
        public string DisplayName { get; set; }

        public T Numerator { get; }
        public T Denominator { get; }

        protected string GetDisplayNameFromConstituents()
        {
            return $"({Numerator.DisplayName}) / ({Denominator.DisplayName})";
        }
    }
}
