/*
 * Runs a small WPF window for editing and browsing a list of addresses. ZipCodeEntry specialises
 * ZipCityState<ZipCodeItem> with three overrides: RefreshFilter narrows the zip list by prefix,
 * UpdateState copies the state of the chosen city item, and AddNewEntry appends an unseen zip and
 * city pair to the list. Main binds one ZipCodeEntry to the addresses in a Details tab and lists
 * them in a BrowseGrid in a Browse tab.
 */
using System;
using System.Collections.ObjectModel;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Data;
using IOT.Common.WPF;
using IOT.Common.WPFCore;

namespace IOT.Common.Example;

public class ZipCodeItem
{
   public string Zip { get; set; }
   public string City { get; set; }
   public string State { get; set; }
}

public class Address
{
   public string Name { get; set; }
   public string Zip { get; set; }
   public string City { get; set; }
   public string State { get; set; }
}

public class ZipCodeEntry : ZipCityState<ZipCodeItem>
{
   protected override void RefreshFilter( bool isAutoDropdown = false )
   {
      // Matching is by prefix, so typing "10" keeps both 10001 items. A null ZipCode is treated as
      // empty, so every item matches.
      FilteredList = ItemsSource.Where( z => z.Zip.StartsWith( ZipCode ?? string.Empty ) ).ToList();
      // The list opens only when more than one city fits. "10001" yields New York and Manhattan
      // and opens it; "606" yields only Chicago and does not.
      if ( isAutoDropdown && FilteredList.Count > 1 )
      {
         cboCities.IsDropDownOpen = true;
      }
   }

   protected override void UpdateState()
   {
      // If nothing is selected, or the selection is not a ZipCodeItem, State keeps its value.
      if ( cboCities.SelectedItem is ZipCodeItem zipCode )
      {
         State = zipCode.State;
      }
   }

   protected override void AddNewEntry()
   {
      // Blank fields are ignored. Only the zip and city pair is checked for duplicates, so 10001
      // with Manhattan is rejected, while 10001 with a new city is added.
      if ( !string.IsNullOrEmpty( ZipCode ) && !string.IsNullOrEmpty( City ) && !string.IsNullOrEmpty( State )
         && !ItemsSource.Any( z => z.Zip == ZipCode && z.City == City ) )
      {
         ItemsSource.Add( new ZipCodeItem { Zip = ZipCode, City = City, State = State } );
      }
   }
}

public static class Program
{
   [STAThread]
   public static void Main()
   {
      // Two entries share 10001, so a single zip can offer more than one city.
      var zipCodes = new ObservableCollection<ZipCodeItem>
      {
         new ZipCodeItem { Zip = "10001", City = "New York", State = "NY" },
         new ZipCodeItem { Zip = "10001", City = "Manhattan", State = "NY" },
         new ZipCodeItem { Zip = "60601", City = "Chicago", State = "IL" },
         new ZipCodeItem { Zip = "94105", City = "San Francisco", State = "CA" },
      };
      var addresses = new ObservableCollection<Address>
      {
         new Address { Name = "Ann Lee", Zip = "10001", City = "New York", State = "NY" },
         new Address { Name = "Bob Ray", Zip = "60601", City = "Chicago", State = "IL" },
         new Address { Name = "Cy Young", Zip = "94105", City = "San Francisco", State = "CA" },
      };

      // The bindings have the addresses as their source, so they follow its current item.
      var entry = new ZipCodeEntry { ItemsSource = zipCodes, CityDisplayPath = nameof( ZipCodeItem.City ) };
      // TwoWay lets changes made in the entry flow back into the current Address.
      entry.SetBinding( ZipCodeEntry.ZipCodeProperty, new Binding( nameof( Address.Zip ) ) { Mode = BindingMode.TwoWay } );
      entry.SetBinding( ZipCodeEntry.CityProperty, new Binding( nameof( Address.City ) ) { Mode = BindingMode.TwoWay } );
      entry.SetBinding( ZipCodeEntry.StateProperty, new Binding( nameof( Address.State ) ) { Mode = BindingMode.TwoWay } );
      var editing = new CheckBox { Content = "Editing" };
      // The source is the entry itself, so this binding ignores the addresses DataContext.
      editing.SetBinding( ToggleButton.IsCheckedProperty, new Binding( nameof( entry.IsEditing ) ) { Source = entry } );
      var details = new TabItem { Header = "Details", Content = new StackPanel { Children = { entry, editing } } };

      var grid = new BrowseGrid { ItemSelectionTab = details };
      // A binding with no path uses the whole DataContext, which is the addresses collection.
      grid.SetBinding( ItemsControl.ItemsSourceProperty, new Binding() );
      foreach ( var name in new[] { nameof( Address.Name ), nameof( Address.Zip ), nameof( Address.City ), nameof( Address.State ) } )
      {
         grid.Columns.Add( new DataGridTextColumn { Header = name, Binding = new Binding( name ) } );
      }
      var browse = new TabItem { Header = "Browse", Content = grid };

      // Both tabs inherit this DataContext, so the grid and the entry share the collection's
      // current item.
      var window = new Window { Title = "IOT.Common example", Width = 600, Height = 300, DataContext = addresses, Content = new TabControl { Items = { details, browse } } };
      new Application().Run( window );
   }
}
