using System.Windows;

namespace LINQtoXML_Zajęcia
{
	/// <summary>
	/// Interaction logic for App.xaml
	/// </summary>
	public partial class App : Application
	{
	}
}
