// Stand-in for DevExpress (not served here): the editors of DevExpress.Xpf.Editors that the project uses.
using System.Collections;
using System.Collections.Specialized;
using System.Linq;
using System.Windows;
using System.Windows.Controls;

namespace DevExpress.Xpf.Editors
{
    public delegate void EditValueChangedEventHandler(object sender, EditValueChangedEventArgs e);

    public class EditValueChangedEventArgs : RoutedEventArgs
    {
        public EditValueChangedEventArgs(object oldValue, object newValue)
        {
            OldValue = oldValue;
            NewValue = newValue;
        }

        public object OldValue { get; }
        public object NewValue { get; }
    }

    /// <summary>A TextBox whose text is its EditValue.</summary>
    public class TextEdit : TextBox
    {
        public static readonly DependencyProperty EditValueProperty = DependencyProperty.Register(
            nameof(EditValue), typeof(object), typeof(TextEdit),
            new FrameworkPropertyMetadata(null, FrameworkPropertyMetadataOptions.BindsTwoWayByDefault, OnEditValueChanged));

        public static readonly DependencyProperty NullTextProperty = DependencyProperty.Register(
            nameof(NullText), typeof(string), typeof(TextEdit));

        public TextEdit()
        {
            TextChanged += (s, e) => EditValue = Text;
        }

        public object EditValue
        {
            get => GetValue(EditValueProperty);
            set => SetValue(EditValueProperty, value);
        }

        /// <summary>Kept for the XAML that sets it; the stand-in draws no hint.</summary>
        public string NullText
        {
            get => (string)GetValue(NullTextProperty);
            set => SetValue(NullTextProperty, value);
        }

        public event EditValueChangedEventHandler EditValueChanged;

        private static void OnEditValueChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            var edit = (TextEdit)d;
            var text = e.NewValue?.ToString() ?? string.Empty;
            if (edit.Text != text)
                edit.Text = text;
            edit.EditValueChanged?.Invoke(edit, new EditValueChangedEventArgs(e.OldValue, e.NewValue));
        }
    }

    /// <summary>
    /// A list whose EditValue is the list of its selected items. EditValue leads: when the items are
    /// refilled, those of them in EditValue are selected again.
    /// </summary>
    public class ListBoxEdit : ListBox
    {
        public static readonly DependencyProperty EditValueProperty = DependencyProperty.Register(
            nameof(EditValue), typeof(object), typeof(ListBoxEdit),
            new FrameworkPropertyMetadata(null, FrameworkPropertyMetadataOptions.BindsTwoWayByDefault,
                (d, e) => ((ListBoxEdit)d).SelectEditValue()));

        private bool selecting;

        public object EditValue
        {
            get => GetValue(EditValueProperty);
            set => SetValue(EditValueProperty, value);
        }

        protected override void OnSelectionChanged(SelectionChangedEventArgs e)
        {
            base.OnSelectionChanged(e);
            // EditValue here is always a new list of the selected items: it is empty when nothing
            // is selected and holds one item even for single selection. DevExpress gives the item
            // itself when SelectionMode is Single.
            if (!selecting)
                EditValue = SelectedItems.Cast<object>().ToList();
        }

        protected override void OnItemsChanged(NotifyCollectionChangedEventArgs e)
        {
            selecting = true;
            base.OnItemsChanged(e);
            selecting = false;
            SelectEditValue();
        }

        private void SelectEditValue()
        {
            selecting = true;
            SelectedItems.Clear();
            foreach (var value in (EditValue as IEnumerable)?.Cast<object>() ?? Enumerable.Empty<object>())
                if (Items.Contains(value))
                    SelectedItems.Add(value);
            selecting = false;
        }
    }
}
