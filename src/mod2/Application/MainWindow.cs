/*
 * Keeps the window's title, position and size between runs in a local XML file, which the
 * constructor reads and the Closed handler writes. The buttons show LINQ to XML at work. Two of
 * them load the exchange-rate document from the address in the application settings: one copies
 * its element tree into the TreeView by recursion, the other counts and sums the buying rates and
 * lists the currency codes with a rate above one. A third writes the static person list to a file.
 * Numbers are written through XElement and read back with the invariant culture, so the saved file
 * parses under any regional setting.
 */
using Microsoft.Win32;
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Documents;
using System.Xml.Linq;

namespace LINQtoXML_Zajęcia
{
	/// <summary>
	/// Interaction logic for MainWindow.xaml
	/// </summary>
	public partial class MainWindow : Window
	{
		/// <summary>
		/// Sample data for the export in button1_Click. Zofia has no phone number set, so her
		/// NumerTelefonu stays 0.
		/// </summary>
		private static List<Osoba> listaOsób = new List<Osoba>
		{
			new Osoba{Id=0, Imię="Adam", Nazwisko="Nowicki", NumerTelefonu=123456789, Wiek=44},
			new Osoba{Id=1, Imię="Bilbo", Nazwisko="Baggins", NumerTelefonu=27834628, Wiek=133},
			new Osoba{Id=2, Imię="Frodo", Nazwisko="Baggins", NumerTelefonu=27834628, Wiek=40},
			new Osoba{Id=3, Imię="Ewa", Nazwisko="Nowicka", NumerTelefonu=111222333, Wiek=45},
			new Osoba{Id=4, Imię="Zofia", Nazwisko="Nowicka", Wiek=13},
		};

		private class Osoba
		{
			public int Id;
			public string Imię;
			public string Nazwisko;
			public int NumerTelefonu;
			public int Wiek;

			public override string ToString()
			{
				// ZapiszKolekcjęDoPlikuXml uses this text; for example, Adam gives "Adam Nowicki
				// (44)".
				return Imię + " " + Nazwisko + " (" + Wiek + ")";
			}
		}

		/// <summary>
		/// The path is relative, so the file is read and written in the process's current working
		/// directory.
		/// </summary>
		const string ścieżkaPliku = @"okno.xml";

		public MainWindow()
		{
			InitializeComponent();
			// This has to run after InitializeComponent, so that the values from the file replace
			// the ones set in XAML.
			czytajUstawieniaOkna();
		}

		private void Window_Closed(object sender, EventArgs e)
		{
			XDocument dokument = new XDocument(
				new XDeclaration("1.0", "UTF-8", "yes"),
				new XComment("Plik utworzony na kursie .NET dla zaawansowanych"),
				new XElement("ustawienia"));

			// Tworzenie pozycji okna za pomocą LINQ
			XElement pozycja = new XElement("pozycja");
			// XElement writes a double in invariant format, for example 120.5, which matches the
			// InvariantCulture parsing in czytajUstawieniaOkna.
			pozycja.Add(new XElement("X", this.Left));
			pozycja.Add(new XElement("Y", this.Top));

			// Tworzenie rozmiaru okna za pomocą LINQ
			XElement rozmiar = new XElement("rozmiar");
			rozmiar.Add(new XElement("W", this.Width));
			rozmiar.Add(new XElement("H", this.Height));

			// Tworzenie okna
			dokument.Root.Add(new XElement("okno"));
			// The layout here is ustawienia/okno[@nazwa] with pozycja (X, Y) and rozmiar (W, H)
			// children, and czytajUstawieniaOkna reads exactly these paths.
			dokument.Root.Element("okno").Add(new XAttribute("nazwa", this.Title));
			dokument.Root.Element("okno").Add(pozycja);
			dokument.Root.Element("okno").Add(rozmiar);
			
			// Zapisanie pliku XML
			dokument.Save(ścieżkaPliku);
		}

		private void czytajUstawieniaOkna()
		{
			// On the first run nothing is loaded, so the size and position from XAML stay in
			// place.
			if (!File.Exists(ścieżkaPliku))
			{
				MessageBox.Show("Pierwsze uruchomienie programu", this.Title, MessageBoxButton.OK, MessageBoxImage.Information);
				return;
			}
			// A missing element or attribute throws NullReferenceException and a malformed number
			// throws FormatException; both are shown in a message box. Any properties set before
			// the failure stay applied.
			try
			{
				XDocument dokumentXml = XDocument.Load(ścieżkaPliku);
				// Odczyt ustawień okna z pliku XML
				this.Title = dokumentXml.Root.Element("okno").Attribute("nazwa").Value;
				this.Left = double.Parse(dokumentXml.Root.Element("okno").Element("pozycja").Element("X").Value, CultureInfo.InvariantCulture);
				this.Top = double.Parse(dokumentXml.Root.Element("okno").Element("pozycja").Element("Y").Value, CultureInfo.InvariantCulture);
				this.Width = double.Parse(dokumentXml.Root.Element("okno").Element("rozmiar").Element("W").Value, CultureInfo.InvariantCulture);
				this.Height = double.Parse(dokumentXml.Root.Element("okno").Element("rozmiar").Element("H").Value, CultureInfo.InvariantCulture);
			}
			catch (Exception ex)
			{
				MessageBox.Show(ex.Message, this.Title, MessageBoxButton.OK, MessageBoxImage.Stop);
			}
		}
		
		/// <summary>
		/// Rekurencyjne budowanie drzewka oddającego strukturę pliku XML
		/// </summary>
		private void DodajElementDoWęzła(XElement elementXml, TreeViewItem węzełDrzewa, int poziom)
		{
			poziom++;
			var elementy = elementXml.Elements();
			foreach (XElement element in elementy)
			{
				string tekstElementu = element.Name.LocalName;
				// For a leaf such as <kod_waluty>USD</kod_waluty>, the header becomes "kod_waluty
				// (USD)". Elements that have children show only their name and get their own nodes
				// from the recursive call. Attributes never appear in the tree.
				if (!element.HasElements) // Jeżeli element nie ma podelementów, dopisujemy jego tekst
					tekstElementu += string.Format(" ({0})", element.Value.Trim(new char[] { ' ', '\n' }));
				TreeViewItem elementDrzewa = new TreeViewItem { Header = tekstElementu, IsExpanded = true };
				węzełDrzewa.Items.Add(elementDrzewa);
				this.DodajElementDoWęzła(element, elementDrzewa, poziom); // Rekurencja
			}
		}

		private void button_Click(object sender, RoutedEventArgs e)
		{
			XDocument xml;
			try
			{
				// The document is fetched from the configured address. Failures such as a lost
				// connection are shown in a message box, and the handler returns.
				xml = XDocument.Load(Properties.Settings.Default.AdresKursówWalut);
			}
			catch (Exception ex)
			{
				MessageBox.Show(ex.Message, this.Title, MessageBoxButton.OK, MessageBoxImage.Stop);
				return;
			}
			// Every click adds another root node, so repeated loads leave several copies in the
			// tree.
			TreeViewItem węzełGłówny = new TreeViewItem { Header = xml.Root.Name.LocalName, IsExpanded = true };
			treeView.Items.Add(węzełGłówny);
			treeView.BeginInit();
			this.DodajElementDoWęzła(xml.Root, węzełGłówny, 0);
			treeView.EndInit();
		}

		private static void ZapiszKolekcjęDoPlikuXml<T>(IEnumerable<T> kolekcja, string ścieżkaPliku)
		{
			// Writes one <element> per item, holding its ToString text, under a <kolekcja> root.
			// An empty collection gives an empty root.
			XDocument dokument = new XDocument(
				new XDeclaration("1.0", "UTF-8", "yes"),
				new XComment("kolekcja"),
				new XElement("kolekcja",
					from element in kolekcja
					select new XElement("element", element.ToString())));
			dokument.Save(ścieżkaPliku);
		}

		private void button1_Click(object sender, RoutedEventArgs e)
		{
			// Builds one Osoba element per person with ID, Imię, Nazwisko and Wiek. NumerTelefonu
			// is not written.
			XDocument dokument = new XDocument(
				new XDeclaration("1.0", "UTF-8", "yes"),
				new XComment("listaOsób"),
				new XElement("kolekcja",
					from osoba in listaOsób
					select new XElement("Osoba",
						new XElement("ID", osoba.Id),
						new XElement("Imię", osoba.Imię),
						new XElement("Nazwisko", osoba.Nazwisko),
						new XElement("Wiek", osoba.Wiek)
						)
					)
				);
			dokument.Save(@"listaOsób.xml");
		}

		private void button2_Click(object sender, RoutedEventArgs e)
		{
			XDocument dokument;
			try
			{
				dokument = XDocument.Load(Properties.Settings.Default.AdresKursówWalut);
			}
			catch (Exception ex)
			{
				MessageBox.Show(ex.Message, this.Title, MessageBoxButton.OK, MessageBoxImage.Stop);
				return;
			}
			// Descendants finds pozycja elements at any depth below the root.
			IEnumerable<XElement> pozycje = dokument.Descendants("pozycja");

			MessageBox.Show("Liczba pozycji: " + pozycje.Count());
			// The rates use a decimal comma, so "3,8512" becomes "3.8512" and parses to 3.8512. A
			// missing kurs_kupna throws here, outside the try block.
			MessageBox.Show("Suma: " + pozycje.Sum(element => double.Parse(element.Element("kurs_kupna").Value.Replace(',', '.'), CultureInfo.InvariantCulture)));
			
			// The query is deferred and runs when the foreach enumerates it. Only rates above 1,
			// for example 3.8512, add their kod_waluty.
			var kody = from element in pozycje
					   where double.Parse(element.Element("kurs_kupna").Value.Replace(',', '.'), CultureInfo.InvariantCulture) > 1
					   select element.Element("kod_waluty").Value;

			string tekst = "Kody walut:\n";
			foreach (var kod in kody)
				tekst += kod + "\n";
			MessageBox.Show(tekst);
		}
	}
}
