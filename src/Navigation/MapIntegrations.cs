/*
 * Reads settings for two map integrations from the registry and opens a given position in either
 * one. The constructor reads every setting first with RegistryMode.Device and then with
 * RegistryMode.User. Both reads pass the same fields by ref to Registry.Transfer, so the second
 * read starts from the first read's results. The Has… properties report whether a TomTom map
 * directory or a GetMap URL was found. OpenTomTomNavigator writes one place into an overlay file
 * and starts the configured program. OpenDradarioGetMap fills the URL template and acts according
 * to the configured mode.
 */
namespace Zentevo.Navigation
{
  using Zentevo.Navigation.Gps;
  using Zentevo.Navigation.TomTom;
  
  using Zentevo.WindowsCE;
  using Zentevo.WindowsCE.Win32;
  using Zentevo.Text;

  using System;
  using System.IO;

  public class MapIntegrations
  {
    private readonly string _manufacturer;
    private readonly string _applicationName;

    private string _overlayFileName;
    private string _ttnAppFileName;
    private string _ttnMapDirectory;
    private string _dradarioGetMapUrl;
    private int _dradarioGetMapMode;
    private string _dradarioGetMapExecutable;

    public MapIntegrations(string manufacturer, string applicationName)
    {
      _manufacturer = manufacturer;
      _applicationName = applicationName;

      // Device is read before User for both integrations, each time through a new Registry object
      // in section "Init.Common".
      this.InitializeTomTomNavigator(RegistryMode.Device);
      this.InitializeTomTomNavigator(RegistryMode.User);

      this.InitializeDradarioGetMap(RegistryMode.Device);
      this.InitializeDradarioGetMap(RegistryMode.User);
    }

    public bool HasTomTomNavigator
    {
      // True only after a non-empty TTNMapDirectory is read, and only then is _overlayFileName
      // assigned in InitializeTomTomNavigator.
      get { return !StringUtility.IsNullOrEmpty(_ttnMapDirectory); }
    }

    public bool HasDradarioGetMap
    {
      get { return !StringUtility.IsNullOrEmpty(_dradarioGetMapUrl); }
    }

    public void OpenTomTomNavigator(int latitude, int longitude)
    {
      // Expects HasTomTomNavigator to be true, because that is the only case in which
      // _overlayFileName receives a path.
      var file = new PoiFile(_overlayFileName);
      Place place = new Place();
      place.Latitude = latitude;
      place.Longitude = longitude;

      var now = DateTime.Now;
      // Names the place from the current time as month, day, hour, minute and second. For example,
      // 3 March at 14:05:09 gives "D0303T140509".
      place.Name = string.Format("D{0}{1}T{2}{3}{4}", now.Month.ToString("d2"), now.Day.ToString("d2"), now.Hour.ToString("d2"), now.Minute.ToString("d2"), now.Second.ToString("d2"));

      file.WriteSinglePlace(place);

      // With no executable configured, the place is still written and the user only gets a
      // confirmation message.
      if (_ttnAppFileName != string.Empty)
        Shell.OpenApplication(_ttnAppFileName, string.Empty);
      else
        System.Windows.Forms.MessageBox.Show("Position gesetzt.", _applicationName, 
          System.Windows.Forms.MessageBoxButtons.OK, 
          System.Windows.Forms.MessageBoxIcon.Information,
          System.Windows.Forms.MessageBoxDefaultButton.Button1);
    }

    public void OpenDradarioGetMap(int latitude, int longitude)
    {
      var cmdline = _dradarioGetMapUrl;

      // Replaces every "{LAT}" and "{LON}" in the configured URL. Latitude is zero-padded to at
      // least six digits and longitude to seven, for example 12345 → "012345" for latitude.
      cmdline = cmdline.Replace("{LAT}", latitude.ToString("d6"));
      cmdline = cmdline.Replace("{LON}", longitude.ToString("d7"));

      // Mode 0 shows the built URL. Mode 1 starts the configured executable with the URL as its
      // command line. Mode 2 and any other value only show an error message.
      if (_dradarioGetMapMode == 0) // MessageBox mode
        System.Windows.Forms.MessageBox.Show(cmdline, _applicationName);
      else if (_dradarioGetMapMode == 1) // ExecuteExternalBrowser mode
        Process.Create(_dradarioGetMapExecutable, cmdline, IntPtr.Zero, IntPtr.Zero, 0, 0, IntPtr.Zero, IntPtr.Zero, IntPtr.Zero);
      else if (_dradarioGetMapMode == 2)
        System.Windows.Forms.MessageBox.Show(string.Format("Mode {0} not implemented.", _dradarioGetMapMode), _applicationName,
          System.Windows.Forms.MessageBoxButtons.OK,
          System.Windows.Forms.MessageBoxIcon.Error,
          System.Windows.Forms.MessageBoxDefaultButton.Button1);
      else
        System.Windows.Forms.MessageBox.Show(string.Format("Ungültiger dradario.com/GetMap-Modus: {0}", _dradarioGetMapMode), _applicationName,
          System.Windows.Forms.MessageBoxButtons.OK,
          System.Windows.Forms.MessageBoxIcon.Error,
          System.Windows.Forms.MessageBoxDefaultButton.Button1);
    }

    private void InitializeTomTomNavigator(RegistryMode mode)
    {
      var registry = new Zentevo.WindowsCE.Win32.Registry(_manufacturer, _applicationName);
      registry.Mode = mode;
      registry.Section = "Init.Common";

      registry.Transfer("TTNExecutable", ref _ttnAppFileName, string.Empty);
      registry.Transfer("TTNMapDirectory", ref _ttnMapDirectory, string.Empty);

      // The overlay file is always "Rosebud.ov2" inside the map directory.
      if (this.HasTomTomNavigator)
        _overlayFileName = Path.Combine(_ttnMapDirectory, "Rosebud.ov2");
    }

    private void InitializeDradarioGetMap(RegistryMode mode)
    {
      var registry = new Zentevo.WindowsCE.Win32.Registry(_manufacturer, _applicationName);
      registry.Mode = mode;
      registry.Section = "Init.Common";

      registry.Transfer("DradarioGetMapUrl", ref _dradarioGetMapUrl, string.Empty);
      registry.Transfer("DradarioGetMapMode", ref _dradarioGetMapMode, 0);
      // Without a stored value, the URL defaults to empty, the mode to 0 and the executable to
      // "iexplore.exe".
      registry.Transfer("DradarioGetMapExecutable", ref _dradarioGetMapExecutable, "iexplore.exe");
    }
  }
}
