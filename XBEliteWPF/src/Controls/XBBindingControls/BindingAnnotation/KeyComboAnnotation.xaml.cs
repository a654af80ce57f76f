/*
 * Declares a WPF user control that exposes two bindable dependency properties, an XBBinding and a
 * collection of BaseMacroAnnotation items, and adds no logic beyond loading its markup.
 */
using System.Windows;
using System.Windows.Controls;
using XBEliteWPF.Infrastructure.KeyBindings;
using System.Collections.ObjectModel;
using XBEliteWPF.Infrastructure.KeyBindings.XB;
using XBEliteWPF.Controls.XBBindingControls.BindingAnnotation;
using System.Windows.Media.Animation;

namespace XBEliteWPF.Controls.XBBindingControls.BindingAnnotation
{
    public partial class KeyComboAnnotation : UserControl
    {
        /// <summary>
        /// Plain PropertyMetadata gives a null default and no change callback, so assigning a
        /// binding runs no code in this class.
        /// </summary>
        public static readonly DependencyProperty XBBindingProperty = DependencyProperty.Register("XBBinding", typeof(XBBinding),
    typeof(KeyComboAnnotation), new PropertyMetadata());

        public XBBinding XBBinding
        {
            get { return (XBBinding)GetValue(XBBindingProperty); }
            set { SetValue(XBBindingProperty, value); }
        }

        /// <summary>
        /// Only replacing the whole collection changes this property; adding or removing items is
        /// reported through the collection's own CollectionChanged event instead.
        /// </summary>
        public static readonly DependencyProperty MacroAnnotationsListProperty = DependencyProperty.Register("MacroAnnotationsList", typeof(ObservableCollection<BaseMacroAnnotation>),
typeof(KeyComboAnnotation), new PropertyMetadata());

        public ObservableCollection<BaseMacroAnnotation> MacroAnnotationsList
        {
            get { return (ObservableCollection<BaseMacroAnnotation>)GetValue(MacroAnnotationsListProperty); }
            set { SetValue(MacroAnnotationsListProperty, value); }
        }

        public KeyComboAnnotation()
        {
            // Loads the compiled XAML, and named elements stay unset until it runs.
            InitializeComponent();
        }
    }
}
