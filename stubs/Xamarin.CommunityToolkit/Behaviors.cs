// Stands in for the Xamarin.CommunityToolkit package on this headless machine: the character count validation.
using Xamarin.Forms;

namespace Xamarin.CommunityToolkit.Behaviors
{
    public enum CharacterType { Any }

    public enum ValidationFlags { None, ValidateOnValueChanging }

    public class CharactersValidationBehavior : Behavior<Entry>
    {
        Entry entry;

        public CharacterType CharacterType { get; set; }
        public ValidationFlags Flags { get; set; }
        public int MinimumCharacterCount { get; set; }
        public int MaximumCharacterCount { get; set; } = int.MaxValue;
        public Style ValidStyle { get; set; }
        public Style InvalidStyle { get; set; }
        public bool IsValid { get; private set; } = true;

        protected override void OnAttachedTo(Entry bindable)
        {
            base.OnAttachedTo(bindable);
            entry = bindable;
            entry.TextChanged += OnTextChanged;
            UpdateStyle();
        }

        protected override void OnDetachingFrom(Entry bindable)
        {
            bindable.TextChanged -= OnTextChanged;
            entry = null;
            base.OnDetachingFrom(bindable);
        }

        void OnTextChanged(object sender, TextChangedEventArgs e)
        {
            // Validation happens only when Flags is exactly ValidateOnValueChanging; the toolkit's
            // flags combine and can also validate on attaching and on focus changes.
            if (Flags != ValidationFlags.ValidateOnValueChanging)
                return;
            // CharacterType.Any: every character counts.
            var count = (e.NewTextValue ?? "").Length;
            IsValid = count >= MinimumCharacterCount && count <= MaximumCharacterCount;
            UpdateStyle();
        }

        void UpdateStyle()
        {
            if ((ValidStyle ?? InvalidStyle) != null)
                entry.Style = IsValid ? ValidStyle : InvalidStyle;
        }
    }
}
