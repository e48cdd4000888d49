/*
 * Builds a one-row Grid with zip code, city and state editors, and leaves filtering, state lookup
 * and new-entry handling to a subclass through RefreshFilter, UpdateState and AddNewEntry. The
 * constructor lays out six columns and creates each label and editor through overridable factory
 * methods. Once the control is Loaded, the editors are bound to the control's own ZipCode,
 * FilteredList, CityDisplayPath, City and State properties. Editor events call the subclass hooks,
 * mostly only while IsAdding or IsEditing is true, and changing either flag also triggers
 * RefreshFilter.
 */
using System.Collections.Generic;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Data;

namespace IOT.Common.WPF;

public abstract class ZipCityState<T> : Grid 
   where T : class
{
   public static readonly DependencyProperty ItemsSourceProperty = DependencyProperty.Register(nameof( ItemsSource), typeof(ICollection<T>), typeof(ZipCityState<T>));
   public static readonly DependencyProperty FilteredListProperty = DependencyProperty.Register( nameof(FilteredList), typeof(List<T>), typeof(ZipCityState<T>));

   public static readonly DependencyProperty ZipCodeProperty = DependencyProperty .Register(nameof(ZipCode), typeof(string), typeof(ZipCityState<T>));
   public static readonly DependencyProperty CityProperty = DependencyProperty.Register(nameof(City), typeof(string), typeof(ZipCityState<T>));
   public static readonly DependencyProperty CityDisplayPathProperty = DependencyProperty.Register(nameof(CityDisplayPath), typeof(string), typeof(ZipCityState<T>));
   public static readonly DependencyProperty StateProperty = DependencyProperty.Register(nameof(State), typeof(string), typeof(ZipCityState<T>));

   /// <summary>
   /// All three flags share IsAddingOrEditingChanged, so any change of value, whether through the
   /// CLR setters, a binding or SetValue, calls RefreshFilter.
   /// </summary>
   public static readonly DependencyProperty IsAddingProperty = DependencyProperty.Register(nameof(IsAdding), typeof(bool), typeof(ZipCityState<T>), new PropertyMetadata(IsAddingOrEditingChanged));
   public static readonly DependencyProperty IsEditingProperty = DependencyProperty.Register(nameof(IsEditing), typeof(bool), typeof(ZipCityState<T>), new PropertyMetadata(IsAddingOrEditingChanged));
   protected static readonly DependencyProperty IsAddingOrEditingProperty = DependencyProperty.Register(nameof(IsAddingOrEditing), typeof(bool), typeof(ZipCityState<T>), new PropertyMetadata(IsAddingOrEditingChanged));
   
   public ICollection<T> ItemsSource
   {
      get => (ICollection<T>)GetValue(ItemsSourceProperty);
      set => SetValue( ItemsSourceProperty, value );
   }

   public List<T> FilteredList
   {
      get => (List<T>)GetValue(FilteredListProperty);
      set => SetValue(FilteredListProperty, value);
   }

   public string ZipCode
   {
      get => (string)GetValue(ZipCodeProperty);
      set => SetValue(ZipCodeProperty, value);
   }

   public string City
   {
      get => (string)GetValue(CityProperty);
      set => SetValue(CityProperty, value);
   }

   public string CityDisplayPath
   {
      get => (string)GetValue(CityDisplayPathProperty);
      set => SetValue(CityDisplayPathProperty, value);
   }

   public string State
   {
      get => (string)GetValue(StateProperty);
      set => SetValue(StateProperty, value);
   }

   public bool IsAdding
   {
      get => (bool)GetValue(IsAddingProperty);
      set
      {
         SetValue(IsAddingProperty, value);
         // The IsAdding callback has already run RefreshFilter by this point; storing the combined
         // flag can run it a second time. Example: with IsEditing false and the stored combined
         // flag false, setting IsAdding to true refreshes once for IsAdding, then again as
         // IsAddingOrEditing goes from false to true.
         IsAddingOrEditing = value || IsEditing;
      }
   }

   public bool IsEditing
   {
      get => (bool)GetValue(IsEditingProperty);
      set
      {
         SetValue(IsEditingProperty, value);
         IsAddingOrEditing = value || IsAdding;
      }
   }

   public bool IsAddingOrEditing
   {
      // The getter computes from the two flags and ignores the stored value, so it stays correct
      // when IsAdding or IsEditing is set through a binding, which calls SetValue and skips the
      // CLR setters.
      get => IsAdding || IsEditing;
      protected set => SetValue(IsAddingOrEditingProperty, value);
   }

   /// <summary>
   /// Static callback for all three flag properties; o is the control whose flag changed.
   /// </summary>
   protected static void IsAddingOrEditingChanged( DependencyObject o, DependencyPropertyChangedEventArgs e )
   {
      if ( o is ZipCityState<T> zipCityState )
      {
         zipCityState.RefreshFilter();
      }
   }

   /// <summary>
   /// isAutoDropdown is true only when the zip code box loses focus; every other caller uses the
   /// default.
   /// </summary>
   protected abstract void RefreshFilter( bool isAutoDropdown = false );
   protected abstract void UpdateState();

   /// <summary>
   /// The child editors live in dependency properties registered below and are assigned once, by
   /// the Set...Defaults methods that AddControls calls.
   /// </summary>
   public Label lblZipCode
   {
      get => (Label)GetValue(lblZipCodeProperty);
      set => SetValue(lblZipCodeProperty, value);
   }
   public TextBox txtZipCode
   {
      get => (TextBox)GetValue(txtZipCodeProperty);
      set => SetValue(txtZipCodeProperty, value);
   }

   public Label lblCity
   {
      get => (Label)GetValue(lblCityProperty);
      set => SetValue(lblCityProperty, value);
   }
   public ComboBox cboCities
   {
      get => (ComboBox)GetValue(cboCityProperty);
      set => SetValue(cboCityProperty, value);
   }

   public Label lblState
   {
      get => (Label)GetValue(lblStateProperty);
      set => SetValue(lblStateProperty, value);
   }
   public TextBox txtState
   {
      get => (TextBox)GetValue(txtStateProperty);
      set => SetValue(txtStateProperty, value);
   }

   /// <summary>
   /// Columns run zip label (auto), zip box (100 px), city label (auto), city combo (takes the
   /// remaining width), state label (auto), state box (50 px).
   /// </summary>
   public ZipCityState()
   {
      ColumnDefinitions.Add( new ColumnDefinition { Width = GridLength.Auto } );
      ColumnDefinitions.Add( new ColumnDefinition { Width = new GridLength( 100, GridUnitType.Pixel ) } );
      ColumnDefinitions.Add( new ColumnDefinition { Width = GridLength.Auto } );
      ColumnDefinitions.Add( new ColumnDefinition { Width = new GridLength( 1, GridUnitType.Star ) } );
      ColumnDefinitions.Add( new ColumnDefinition { Width = GridLength.Auto } );
      ColumnDefinitions.Add( new ColumnDefinition { Width = new GridLength( 50, GridUnitType.Pixel ) } );

      // addition must occur before setting auto height & width
      AddControls();
      // NaN means auto size, so the control sizes to its children unless a parent stretches it.
      Height = double.NaN;
      Width = double.NaN;
      // The handler unsubscribes itself after binding, so a later Loaded event does not add the
      // bindings again.
      Loaded += ZipCityState_Loaded;
   }

   private void ZipCityState_Loaded( object sender, RoutedEventArgs e )
   {
      // PropertyChanged pushes every keystroke into ZipCode instead of waiting for the box to lose
      // focus.
      txtZipCode.SetBinding( System.Windows.Controls.TextBox.TextProperty, new Binding( "ZipCode" ) { Source = this, UpdateSourceTrigger = UpdateSourceTrigger.PropertyChanged } );

      // Nothing in this class assigns FilteredList; the combo lists whatever list is put there.
      cboCities.SetBinding( ComboBox.ItemsSourceProperty, new Binding( "FilteredList" ) { Source = this } );
      // CityDisplayPath names the property of each T item that the combo shows as its text.
      cboCities.SetBinding( ComboBox.DisplayMemberPathProperty, new Binding( "CityDisplayPath" ) { Source = this } );
      // Binding Text rather than SelectedItem lets a typed city that is not in the list still
      // reach City.
      cboCities.SetBinding( ComboBox.TextProperty, new Binding( "City" ) { Source = this, UpdateSourceTrigger = UpdateSourceTrigger.PropertyChanged } );

      txtState.SetBinding( System.Windows.Controls.TextBox.TextProperty, new Binding( "State" ) { Source = this, UpdateSourceTrigger = UpdateSourceTrigger.PropertyChanged } );

      Loaded -= ZipCityState_Loaded;
   }

   #region Add controls and assign defaults

   /// <summary>
   /// Null defaults; each name matches its CLR property, including "cboCities" for cboCityProperty.
   /// </summary>
   public static readonly DependencyProperty lblZipCodeProperty = DependencyProperty.Register( "lblZipCode", typeof( Label ), typeof( ZipCityState<T> ), new UIPropertyMetadata( null ) );
   public static readonly DependencyProperty txtZipCodeProperty = DependencyProperty.Register( "txtZipCode", typeof( TextBox ), typeof( ZipCityState<T> ), new UIPropertyMetadata( null ) );
   public static readonly DependencyProperty lblCityProperty    = DependencyProperty.Register( "lblCity", typeof( Label ), typeof( ZipCityState<T> ), new UIPropertyMetadata( null ) );
   public static readonly DependencyProperty cboCityProperty    = DependencyProperty.Register( "cboCities", typeof( ComboBox ), typeof( ZipCityState<T> ), new UIPropertyMetadata( null ) );
   public static readonly DependencyProperty lblStateProperty   = DependencyProperty.Register( "lblState", typeof( Label ), typeof( ZipCityState<T> ), new UIPropertyMetadata( null ) );
   public static readonly DependencyProperty txtStateProperty   = DependencyProperty.Register( "txtState", typeof( TextBox ), typeof( ZipCityState<T> ), new UIPropertyMetadata( null ) );

   /// <summary>
   /// Each Set...Defaults call creates its control before AddChild adds it. An override that skips
   /// these calls leaves the editors null, and ZipCityState_Loaded then throws when it binds them.
   /// </summary>
   protected virtual void AddControls()
   {
      SetZipCodeLabelDefaults();
      AddChild( lblZipCode );
      SetZipCodeTextBoxDefaults();
      AddChild( txtZipCode );

      SetCityLabelDefaults();
      AddChild( lblCity );
      SetCityComboBoxDefaults();
      AddChild(cboCities);

      SetStateLabelDefaults();
      AddChild( lblState );
      SetStateTextBoxDefaults();
      AddChild(txtState);
   }

   /// <summary>
   /// Placement comes from the Grid column set on each child, not from the order in which children
   /// are added.
   /// </summary>
   private void AddChild(UIElement value)
   {
      Children.Add(value);
   }

   private void SetZipCodeLabelDefaults()
   {
      lblZipCode = CreateLabel();
      lblZipCode.Content = "Zip Code:";

      SetColumn( lblZipCode, 0 );
   }

   private void SetZipCodeTextBoxDefaults()
   {
      txtZipCode = CreateTextBox();

      SetColumn( txtZipCode, 1 );
      // LostFocus asks RefreshFilter for the auto dropdown; TextChanged refilters without it.
      txtZipCode.LostFocus += TxtZipCode_LostFocus;
      txtZipCode.TextChanged += TxtZipCode_TextChanged;
   }

   /// <summary>
   /// Refilters on every change, but only in add or edit mode, so the list is left alone while a
   /// record is only viewed.
   /// </summary>
   private void TxtZipCode_TextChanged( object sender, TextChangedEventArgs e )
   {
      if ( IsAddingOrEditing )
      {
         RefreshFilter();
      }
   }

   private void TxtZipCode_LostFocus( object sender, RoutedEventArgs e )
   {
      if ( IsAddingOrEditing )
      {
         RefreshFilter( isAutoDropdown: true );
      }
   }

   private void SetCityLabelDefaults()
   {
      lblCity = CreateLabel();
      lblCity.Content = "City:";

      SetColumn( lblCity, 2 );
   }

   private void SetCityComboBoxDefaults()
   {
      cboCities = CreateComboBox();

      // Keeps the combo's selection tied to the current item of the view over FilteredList.
      cboCities.IsSynchronizedWithCurrentItem = true;
      cboCities.SelectionChanged += CboCities_SelectionChanged;

      // Editable, so a city that is not in the list can be typed; on focus loss that text goes to
      // AddNewEntry.
      cboCities.IsEditable = true;
      cboCities.LostFocus += CboCities_LostFocus;

      SetColumn( cboCities, 3 );
   }

   private void CboCities_LostFocus( object sender, RoutedEventArgs e )
   {
      if ( IsAddingOrEditing )
      {
         AddNewEntry();
      }
   }

   /// <summary>
   /// Picking a city calls UpdateState only in add or edit mode.
   /// </summary>
   private void CboCities_SelectionChanged( object sender, SelectionChangedEventArgs e )
   {
      if ( IsAddingOrEditing )
      {
         UpdateState();
      }
   }

   private void SetStateLabelDefaults()
   {
      lblState = CreateLabel();
      lblState.Content = "State:";

      SetColumn( lblState, 4 );
   }

   private void SetStateTextBoxDefaults()
   {
      txtState = CreateTextBox();
      // Letters typed into the state box are turned to upper case before they reach State.
      txtState.CharacterCasing = CharacterCasing.Upper;
      txtState.LostFocus += TxtState_LostFocus;

      SetColumn( txtState, 5 );
   }

   /// <summary>
   /// Unlike the city combo's handler, this one has no IsAddingOrEditing check, so AddNewEntry runs
   /// on every focus loss of the state box.
   /// </summary>
   private void TxtState_LostFocus( object sender, RoutedEventArgs e )
   {
      AddNewEntry();
   }

   protected virtual Label CreateLabel()
   {
      var label = new Label();
      SetLabelAttributes(label);

      return label;
   }

   /// <summary>
   /// Thickness is a struct, so the margin is copied, its Top set to 0, and the copy assigned back.
   /// </summary>
   protected virtual void SetLabelAttributes( Label label)
   {
      var margin = label.Margin;
      margin.Top = 0;
      label.Margin = margin;
   }

   protected virtual TextBox CreateTextBox()
   {
      var text = new TextBox();
      SetTextBoxAttributes( text );

      return text;
   }

   /// <summary>
   /// Margins of 10 left and right, 4 top and 10 bottom, the same as the combo box.
   /// </summary>
   protected virtual void SetTextBoxAttributes( TextBox textBox )
   {
      textBox.Margin = new Thickness( 10, 4, 10, 10 );
   }

   protected virtual ComboBox CreateComboBox()
   {
      var combo = new ComboBox();
      SetComboBoxAttributes(combo);

      return combo;
   }

   protected virtual void SetComboBoxAttributes( ComboBox comboBox )
   {
      comboBox.Margin = new Thickness( 10, 4, 10, 10 );
   }

   /// <summary>
   /// Empty by default; called when the city combo loses focus in add or edit mode and whenever the
   /// state box loses focus.
   /// </summary>
   protected virtual void AddNewEntry()
   { }

   #endregion
}
