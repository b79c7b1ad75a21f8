/*
 * Saves the current back buffer to an image file in the working directory when PrintScreen goes
 * down. The key check and the capture both run in Draw, so the frame read back holds whatever has
 * been drawn so far. File numbers continue from the highest number already on disk under the same
 * prefix. Pixel alpha is forced to opaque before saving, except for Bmp.
 */
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;

namespace Valnebex.Xna.Toolkit.Components
{
    public class ScreenCaptureComponent : DrawableGameComponent
    {
        /// <summary>
        /// Key state from the previous Draw; compared with pressedCaptureKey so that holding the
        /// key down captures only once.
        /// </summary>
        private bool prevPressedCaptureKey    = false;
        private bool pressedCaptureKey        = false;
        /// <summary>
        /// Zero means the directory has not been scanned yet, so the first capture looks up the
        /// next free number.
        /// </summary>
        private long captureCount             = 0;

        public string FileNamePrefix { get; set; }

        public ImageFileFormat ImageFileFormat { get; set; }

        public ScreenCaptureComponent( Microsoft.Xna.Framework.Game game ) : base(game)
        {
            FileNamePrefix  = "SC-";
            ImageFileFormat = ImageFileFormat.Png;
            // A high DrawOrder makes this run after components with lower values, so their output
            // is already in the back buffer.
            DrawOrder = 999;
        }

        public override void Update(GameTime gameTime)
        {
            base.Update(gameTime);
        }

        public override void Draw(GameTime gameTime)
        {
            base.Draw(gameTime);

            prevPressedCaptureKey   = pressedCaptureKey;
            pressedCaptureKey       = Microsoft.Xna.Framework.Input.Keyboard.GetState().IsKeyDown(Microsoft.Xna.Framework.Input.Keys.PrintScreen);
            // Rising edge only: pressed now and not pressed on the previous Draw.
            if (pressedCaptureKey && !prevPressedCaptureKey)
            {
                if (captureCount == 0)
                    captureCount = this.GetNextCaptureNumber();

                // Sized to the back buffer so the whole frame fits in one texture.
                var captureTexture = new Texture2D(GraphicsDevice, GraphicsDevice.PresentationParameters.BackBufferWidth, GraphicsDevice.PresentationParameters.BackBufferHeight, false, SurfaceFormat.Color);
                try
                {
                    var backBuffer = new Color[captureTexture.Width * captureTexture.Height];
                    GraphicsDevice.GetBackBufferData(backBuffer);
                    captureTexture.SetData(backBuffer);

                    // "0000" pads to at least four digits, so 12 gives "SC-0012.png"; 12345 keeps
                    // all five digits.
                    var fileName = this.FileNamePrefix + captureCount.ToString("0000", System.Globalization.CultureInfo.CurrentCulture) + ToExt(ImageFileFormat);
                    ++captureCount;

                    if (ImageFileFormat == ImageFileFormat.Bmp)
                    {
                        Save(captureTexture, fileName, this.ImageFileFormat);
                    }
                    else
                    {
                        // Sets every pixel's alpha to 0xFF so that areas left transparent in the
                        // back buffer come out opaque in the saved image.
                        var colors = new Color[captureTexture.Width * captureTexture.Height];
                        captureTexture.GetData<Color>(colors);
                        for (var i = 0; i < colors.Length; ++i)
                            colors[i].A = 0xFF;
                        captureTexture.SetData<Color>( colors );
                        Save(captureTexture, fileName, this.ImageFileFormat);
                    }
                }
                finally
                {
                    // Runs even when reading or saving throws, so the texture is always released.
                    if (null != captureTexture) captureTexture.Dispose();
                }

            }
        }

        private int GetNextCaptureNumber()
        {
            // Only the top level of the current directory is searched, for names that start with
            // the prefix.
            var files = System.IO.Directory.GetFiles( System.IO.Directory.GetCurrentDirectory(), FileNamePrefix + "*.*", System.IO.SearchOption.TopDirectoryOnly );
            var maxPictureNumber = -1;
            foreach ( var file in files )
            {
                // Drops the extension and the prefix, so "SC-0042.png" gives "0042", which parses
                // to 42; names whose remainder is not a number are skipped.
                var numberText = System.IO.Path.GetFileNameWithoutExtension( file ).Substring( FileNamePrefix.Length );
                int number;
                if ( int.TryParse( numberText, out number ) )
                {
                    if ( maxPictureNumber < number )
                        maxPictureNumber = number;
                }
            }
            // With no numbered files the maximum stays -1, so numbering starts at 0.
            return maxPictureNumber + 1;
        }

        // MonoGame writes PNG and JPEG only; every other format is saved as PNG data.
        private static void Save( Texture2D texture, string fileName, ImageFileFormat format )
        {
            using ( var stream = System.IO.File.Create( fileName ) )
            {
                if ( format == ImageFileFormat.Jpg )
                    texture.SaveAsJpeg( stream, texture.Width, texture.Height );
                else
                    texture.SaveAsPng( stream, texture.Width, texture.Height );
            }
        }

        /// <summary>
        /// Maps the format to the file extension used in capture names; any value outside the enum
        /// gets no extension.
        /// </summary>
        private static string ToExt( ImageFileFormat format )
        {
            switch ( format )
            {
                case ImageFileFormat.Bmp:
                    return ".bmp";
                case ImageFileFormat.Dds:
                    return ".dds";
                case ImageFileFormat.Dib:
                    return ".dib";
                case ImageFileFormat.Hdr:
                    return ".hdr";
                case ImageFileFormat.Jpg:
                    return ".jpg";
                case ImageFileFormat.Pfm:
                    return ".pfm";
                case ImageFileFormat.Png:
                    return ".png";
                case ImageFileFormat.Ppm:
                    return ".ppm";
                case ImageFileFormat.Tga:
                    return ".tga";
                default:
                    return "";
            }
        }
    }

    /// <summary>
    /// The picture formats that ScreenCaptureComponent names its files after.
    /// </summary>
    public enum ImageFileFormat { Bmp, Dds, Dib, Hdr, Jpg, Pfm, Png, Ppm, Tga }
}
