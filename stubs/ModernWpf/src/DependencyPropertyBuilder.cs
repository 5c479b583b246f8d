// Stand-in for the dependency property helpers of the customised ModernWpf (outside code, not served
// here): DependencyPropertyBuilder, DependencyPropertyChangedEventArgs<T> and the typed
// GetValue/SetValue extensions, only the steps DORNEVAN.Presentation.Wpf's widgets use.
using System.Windows;
using System.Windows.Data;

namespace ModernWpf
{
    public readonly struct DependencyPropertyChangedEventArgs<T>
    {
        public DependencyPropertyChangedEventArgs(DependencyPropertyChangedEventArgs e)
        {
            Property = e.Property;
            OldValue = (T)e.OldValue;
            NewValue = (T)e.NewValue;
        }

        public DependencyProperty Property { get; }
        public T OldValue { get; }
        public T NewValue { get; }
    }

    public static class DependencyPropertyExtensions
    {
        public static T GetValue<T>(this DependencyProperty property, DependencyObject owner) => (T)owner.GetValue(property);

        public static void SetValue<T>(this DependencyProperty property, DependencyObject owner, T value) => owner.SetValue(property, value);
    }

    /// <summary>
    /// Register(name), then the metadata kind, its default value, options and change handler, then
    /// ToDependencyProperty() registers it.
    /// </summary>
    public sealed class DependencyPropertyBuilder<TOwner, TValue> where TOwner : DependencyObject
    {
        private readonly string name;
        private bool frameworkMetadata;
        private TValue defaultValue = default!;
        private FrameworkPropertyMetadataOptions options;
        private bool updateSource;
        private Action<TOwner, DependencyPropertyChangedEventArgs<TValue>>? changed;

        private DependencyPropertyBuilder(string name) => this.name = name;

        public static DependencyPropertyBuilder<TOwner, TValue> Register(string name) => new(name);

        public DependencyPropertyBuilder<TOwner, TValue> AttachPropertyMetadata()
        {
            frameworkMetadata = false;
            return this;
        }

        public DependencyPropertyBuilder<TOwner, TValue> AttachFrameworkPropertyMetadata()
        {
            frameworkMetadata = true;
            return this;
        }

        public DependencyPropertyBuilder<TOwner, TValue> DefaultValue(TValue value)
        {
            defaultValue = value;
            return this;
        }

        public DependencyPropertyBuilder<TOwner, TValue> PropertyChanged(Action<TOwner, DependencyPropertyChangedEventArgs<TValue>> handler)
        {
            changed = handler;
            return this;
        }

        /// <summary>Each change is pushed at once to the source of the property's binding.</summary>
        public DependencyPropertyBuilder<TOwner, TValue> UpdateSourceWhenPropertyChanged()
        {
            updateSource = true;
            return this;
        }

        public DependencyPropertyBuilder<TOwner, TValue> AddAffectsRenderMetadataOption()
        {
            options |= FrameworkPropertyMetadataOptions.AffectsRender;
            return this;
        }

        public DependencyPropertyBuilder<TOwner, TValue> AddBindsTwoWayByDefaultMetadataOption()
        {
            options |= FrameworkPropertyMetadataOptions.BindsTwoWayByDefault;
            return this;
        }

        public DependencyProperty ToDependencyProperty()
        {
            var handler = changed;
            var push = updateSource;
            PropertyChangedCallback callback = (d, e) =>
            {
                handler?.Invoke((TOwner)d, new DependencyPropertyChangedEventArgs<TValue>(e));
                if (push)
                    BindingOperations.GetBindingExpression(d, e.Property)?.UpdateSource();
            };

            var metadata = frameworkMetadata
                ? new FrameworkPropertyMetadata(defaultValue, options, callback)
                : new PropertyMetadata(defaultValue, callback);
            return DependencyProperty.Register(name, typeof(TValue), typeof(TOwner), metadata);
        }
    }
}
