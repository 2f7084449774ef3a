using LorsaNex;
using SollaTra.Common;
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.IO;
using System.IO.Compression;
using System.Linq;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media.Imaging;

namespace SollaTra
{
    /// <summary>
    /// The image plan of the selected files (Util.Images): each distinct picture, which can be
    /// removed, replaced with a file or replaced with text. MainPage.resetImages drops the plan
    /// when the selection changes, and the next opening reads the files again.
    /// </summary>
    public partial class ImageChanges : Window
    {
        public MainPage _mainWindow;

        public ImageChanges(MainPage inMainWindow)
        {
            InitializeComponent();
            _mainWindow = inMainWindow;
        }

        public async void window_loaded(object sender, RoutedEventArgs e)
        {
            if (Util.Images.Count == 0)
            {
                TBmessage.Text = "Reading the pictures of the selected files...";
                List<specificFilesSelected> files = _mainWindow._listOfSpecificFilesSelected.ToList();
                string imageTypes = _mainWindow.localSettings.ImageTypes;
                await Task.Run(() => Util.readOfficeImages(files, imageTypes));
            }
            DGimages.ItemsSource = Util.Images;
            TBmessage.Text = string.Format("{0} pictures in the selected Word, Excel and PowerPoint files.", Util.Images.Count);
        }

        /// <summary>
        /// The picture as it is in its first document; formats WPF cannot show have no preview.
        /// </summary>
        public void previewLoaded(object sender, RoutedEventArgs e)
        {
            Image preview = (Image)sender;
            ImageClass image = preview.DataContext as ImageClass;
            if (image == null || image.ImageSource.Count == 0) return;
            try
            {
                using (ZipArchive zip = ZipFile.OpenRead(GofrIo.localPath(image.ImageSource[0])))
                using (Stream stream = zip.GetEntry(image.ImageFileNameInSource[0]).Open())
                {
                    MemoryStream bytes = new MemoryStream();
                    stream.CopyTo(bytes);
                    bytes.Position = 0;
                    BitmapImage bitmap = new BitmapImage();
                    bitmap.BeginInit();
                    bitmap.CacheOption = BitmapCacheOption.OnLoad;
                    bitmap.DecodePixelHeight = 80;
                    bitmap.StreamSource = bytes;
                    bitmap.EndInit();
                    preview.Source = bitmap;
                }
            }
            catch (Exception)
            {
            }
        }

        public void BTreplaceWithFileClicked(object sender, RoutedEventArgs e)
        {
            ImageClass image = (ImageClass)((Button)sender).DataContext;
            Microsoft.Win32.OpenFileDialog dialog = new Microsoft.Win32.OpenFileDialog() { Filter = "Images|*.png;*.jpg;*.jpeg;*.gif;*.bmp;*.tif;*.tiff" };
            if (dialog.ShowDialog(this) != true) return;
            byte[] bytes = File.ReadAllBytes(dialog.FileName);
            image.newImageMemoryStream = new MemoryStream(bytes);
            image.NewImageFileName = dialog.FileName;
            image.newImageExtension = Path.GetExtension(dialog.FileName).ToLower();
            // The sizes "W", "H" and "R" of the run are worked out from the new picture's pixels and resolution.
            BitmapFrame frame = BitmapDecoder.Create(new MemoryStream(bytes), BitmapCreateOptions.None, BitmapCacheOption.OnLoad).Frames[0];
            image.NewImagePixelWidth = frame.PixelWidth;
            image.NewImagePixelHeight = frame.PixelHeight;
            image.NewImageDpiX = (float)frame.DpiX;
            image.NewImageDpiY = (float)frame.DpiY;
            DGimages.Items.Refresh();
        }

        public void BTcloseClicked(object sender, RoutedEventArgs e)
        {
            Close();
        }

        private void window_closing(object sender, CancelEventArgs e)
        {
            DGimages.CommitEdit(DataGridEditingUnit.Row, true);
            Util.setOfficeDocsWithImageChanges();
        }
    }
}
