/*
 * A WPF panel that holds twelve option items, six in a primary group and six in a secondary group,
 * and binds each one to an action from the current controller profile. Its headers and description
 * text are reloaded when the panel loads and again on every configuration change, while it is
 * loaded. UpdateVisibility shows the primary group only in PLAY mode and the secondary group only
 * in CONFIG mode.
 */
namespace Holders {
  using System.Collections.Generic;
  using System.ComponentModel;
  using System.Windows;
  using System.Windows.Controls;
  using System.Windows.Media.Animation;
  public partial class OptionsPanel : UserControl {
    /// <summary>
    /// Holds the primary items first, then the secondary ones, in the order added. It stays null in
    /// design mode, so Controles returns null there.
    /// </summary>
    private System.Collections.Generic.List<ControlItem> list;
    public OptionsPanel() {
      InitializeComponent();
      // Returning here skips the profile lookups and event hookups, so the designer never reads
      // AppConfig.Profile.
      if (DesignerProperties.GetIsInDesignMode(this)) {
        return;
      }
      ControlItem[] options = new ControlItem[]{this.PrimaryOptionOne, this.PrimaryOptionTwo, this.PrimaryOptionThree, this.PrimaryOptionFour, this.PrimaryOptionFive, this.PrimaryOptionSix};
      this.list = new System.Collections.Generic.List<ControlItem>();
      this.list.AddRange(options);
      ControllerProfileBase profile = AppConfig.Profile;
      // Each item gets a Mapeado built from the profile action found under a fixed key, with no
      // control attached.
      this.PrimaryOptionOne.Mapeado = new Core.Modelo.Mapeado(profile.Actions["MostrarTipo"], (Core.Modelo.Control)null);
      this.PrimaryOptionTwo.Mapeado = new Core.Modelo.Mapeado(profile.Actions["MostrarNoteNumer"], (Core.Modelo.Control)null);
      this.PrimaryOptionThree.Mapeado = new Core.Modelo.Mapeado(profile.Actions["ModeSearch"], (Core.Modelo.Control)null);
      this.PrimaryOptionFour.Mapeado = new Core.Modelo.Mapeado(profile.Actions["ModePlay"], (Core.Modelo.Control)null);
      this.PrimaryOptionFive.Mapeado = new Core.Modelo.Mapeado(profile.Actions["ModeWriteButton"], (Core.Modelo.Control)null);
      this.PrimaryOptionSix.Mapeado = new Core.Modelo.Mapeado(profile.Actions["ModeWriteNote"], (Core.Modelo.Control)null);
      options = new ControlItem[]{this.SecondaryOptionOne, this.SecondaryOptionTwo, this.SecondaryOptionThree, this.SecondaryOptionFour, this.SecondaryOptionFive, this.SecondaryOptionSix};
      this.list.AddRange(options);
      this.SecondaryOptionOne.Mapeado = new Core.Modelo.Mapeado(profile.Actions["NSincroSeleccionado"], (Core.Modelo.Control)null);
      this.SecondaryOptionTwo.Mapeado = new Core.Modelo.Mapeado(profile.Actions["NShortCutsMidiRecibidos"], (Core.Modelo.Control)null);
      this.SecondaryOptionThree.Mapeado = new Core.Modelo.Mapeado(profile.Actions["NMapeadosValidos"], (Core.Modelo.Control)null);
      this.SecondaryOptionFour.Mapeado = new Core.Modelo.Mapeado(profile.Actions["NShortcutsTipo0Recibidos"], (Core.Modelo.Control)null);
      this.SecondaryOptionFive.Mapeado = new Core.Modelo.Mapeado(profile.Actions["NShortcutsTipo128Recibidos"], (Core.Modelo.Control)null);
      this.SecondaryOptionSix.Mapeado = new Core.Modelo.Mapeado(profile.Actions["NShortcutsTipo144Recibidos"], (Core.Modelo.Control)null);
      // The configuration subscription starts on Loaded rather than here, so each load adds it
      // once and the Unloaded handler removes it.
      this.Loaded += this.OnLoaded;
      // A new delegate instance still removes the handler, because delegate removal matches on
      // target and method.
      this.Unloaded += delegate { TextTables.ConfigurationChanged -= new ConfigChangedHandler(this.OnConfigChanged); };
    }
    public System.Collections.Generic.List<ControlItem> Controles {
      get {
        return this.list;
      }
    }
    private void OnLoaded(object sender, System.Windows.RoutedEventArgs e) {
      TextTables.ConfigurationChanged += new ConfigChangedHandler(this.OnConfigChanged);
      this.RefreshTexts();
    }
    private void OnConfigChanged(object sender, ConfigChangedEventArgs e) {
      this.RefreshTexts();
    }
    /// <summary>
    /// Called both on load and on configuration change, so the headers and rich-text description
    /// follow the current text tables.
    /// </summary>
    private void RefreshTexts() {
      this.PrimaryGroup.Header = VirtualControllerMap.Tables.Textos[2];
      this.SecondaryGroup.Header = VirtualControllerMap.Tables.Textos[1];
      FlowDocumentLoader.LoadRichText(this.DescriptionBox, VirtualControllerMap.Tables.Textos[0]);
    }
    public void UpdateVisibility(ConfiguracionXR configuracion) {
      // Hidden keeps the primary group's layout space, while Collapsed below frees the secondary
      // group's space.
      this.PrimaryGroup.Visibility = (configuracion.ModoPrincipal == Core.Enumerados.ModosPrincipales.PLAY)? Visibility.Visible:Visibility.Hidden;
      this.SecondaryGroup.Visibility = ((configuracion.ModoPrincipal) == (Core.Enumerados.ModosPrincipales.CONFIG)? Visibility.Visible : Visibility.Collapsed);
    }
  }
}
