// Stand-in for the ModernWpf UI library (outside code, not served here): its XAML namespace and the
// event handler type its controls raise.
using System.Windows.Markup;

[assembly: XmlnsDefinition("http://schemas.modernwpf.com/2019", "ModernWpf")]
[assembly: XmlnsDefinition("http://schemas.modernwpf.com/2019", "ModernWpf.Controls")]
[assembly: XmlnsDefinition("http://schemas.modernwpf.com/2019", "ModernWpf.Controls.Primitives")]
[assembly: XmlnsDefinition("http://schemas.modernwpf.com/2019", "ModernWpf.Media.Animation")]
[assembly: XmlnsDefinition("http://schemas.modernwpf.com/2019", "ModernWpf.Media.Animation.Transitions")]
[assembly: XmlnsPrefix("http://schemas.modernwpf.com/2019", "ui")]

namespace ModernWpf
{
    public delegate void TypedEventHandler<TSender, TResult>(TSender sender, TResult args);
}
