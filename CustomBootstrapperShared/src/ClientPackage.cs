using System;
using System.IO;
using System.Windows.Media.Imaging;

namespace CustomBootstrapperShared
{
    /// <summary>
    /// The client package a bundle installs (Player, Studio or the Moxie suite): what the wizard
    /// shows of it and where its logs, help file and program go.
    /// </summary>
    public class ClientPackage
    {
        private Architecture _Bitness;

        public ClientPackage(Package package)
        {
            Id = package.Id;
            Version = package.Version;
            Cost = package.InstalledSize / (1024d * 1024d);
            LogDirectory = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.CommonApplicationData), "Daltemex", "$MoxieInstaller$", "Logs");
            HelpFile = Path.Combine(LogDirectory, Id + " Installation Guide.chm");
        }

        /// <summary>
        /// The package id in the bundle: a <see cref="MoxieProduct"/> name.
        /// </summary>
        public string Id { get; private set; }

        public string Version { get; private set; }

        /// <summary>
        /// Space the package takes once installed, in MB.
        /// </summary>
        public double Cost { get; private set; }

        public InstallType InstallType { get; private set; }

        /// <summary>
        /// "x64" or "x86": the bitness of the package's MSI.
        /// </summary>
        public string PackageBitness
        {
            get { return _Bitness.ToString(); }
        }

        public string LogDirectory { get; private set; }

        public string HelpFile { get; private set; }

        /// <summary>
        /// The client program, once <see cref="BuildExecutable"/> has been given the install folder.
        /// </summary>
        public string Executable { get; private set; }

        /// <summary>
        /// Player and Studio are programs the user can start when setup ends; the suite is not one program.
        /// </summary>
        public bool RequiresLaunchClient
        {
            get { return !IsProduct(MoxieProduct.Moxie); }
        }

        /// <summary>
        /// Every client plays media through Windows Media Player.
        /// </summary>
        public bool RequiresMediaPlayer
        {
            get { return IsProduct(MoxieProduct.Player) || IsProduct(MoxieProduct.Studio) || IsProduct(MoxieProduct.Moxie); }
        }

        /// <summary>
        /// The welcome page's picture for this product and edition.
        /// </summary>
        public InstallStage BackgroundImage
        {
            get
            {
                if (IsProduct(MoxieProduct.Player))
                    return InstallStage.WelcomePlayer;
                if (IsProduct(MoxieProduct.Studio))
                    return InstallStage.WelcomeStudio;
                return InstallType == InstallType.Enterprise ? InstallStage.WelcomeMoxieEnterprise : InstallStage.WelcomeMoxieCommercial;
            }
        }

        public BitmapImage Icon
        {
            get { return new BitmapImage(new Uri("pack://application:,,,/CustomBootstrapperShared;component/src/Images/" + Id + ".png")); }
        }

        public void BuildExecutable(string installFolder)
        {
            Executable = Path.Combine(installFolder, "Moxie", Id + ".exe");
        }

        /// <summary>
        /// Takes the MSI's bitness ("x64" or "x86"); any other value leaves it as it is.
        /// </summary>
        public void SetPackageBitness(string bitness)
        {
            Architecture architecture;
            if (Enum.TryParse(bitness, true, out architecture))
                _Bitness = architecture;
        }

        /// <summary>
        /// Takes the bundle's InstallType variable (an <see cref="CustomBootstrapperShared.InstallType"/>
        /// name); any other value leaves it as it is.
        /// </summary>
        public void SetInstallType(string installType)
        {
            InstallType type;
            if (Enum.TryParse(installType, true, out type))
                InstallType = type;
        }

        private bool IsProduct(MoxieProduct product)
        {
            return string.Equals(Id, product.ToString(), StringComparison.OrdinalIgnoreCase);
        }
    }
}
