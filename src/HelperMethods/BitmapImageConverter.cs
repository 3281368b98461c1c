/*
 * Lets Json.NET store a WPF BitmapImage as a base64 string of PNG bytes and rebuild a frozen
 * BitmapImage from that string. Any value that is not a BitmapImage is written as JSON null, and a
 * non-string or empty token reads back as null.
 */
using Newtonsoft.Json;
using System;
using System.IO;
using System.Windows.Media.Imaging;

namespace ExInspectionSurveyApp.HelperMethods
{
    public class BitmapImageConverter : Newtonsoft.Json.JsonConverter
    {
        public override void WriteJson(JsonWriter writer, object value, Newtonsoft.Json.JsonSerializer serializer)
        {
            if (value is BitmapImage image)
            {
                // The image is always re-encoded as a single PNG frame, so the stored bytes are
                // PNG whatever format the image was first loaded from.
                PngBitmapEncoder encoder = new PngBitmapEncoder();
                encoder.Frames.Add(BitmapFrame.Create(image));

                using (MemoryStream memoryStream = new MemoryStream())
                {
                    encoder.Save(memoryStream);
                    writer.WriteValue(Convert.ToBase64String(memoryStream.ToArray()));
                }
            }
            else
            {
                writer.WriteNull();
            }
        }

        public override object ReadJson(JsonReader reader, Type objectType, object existingValue, Newtonsoft.Json.JsonSerializer serializer)
        {
            if (reader.Value is string base64String && !string.IsNullOrEmpty(base64String))
            {
                BitmapImage image = new BitmapImage();
                using (MemoryStream memoryStream = new MemoryStream(Convert.FromBase64String(base64String)))
                {
                    memoryStream.Position = 0;
                    image.BeginInit();
                    // OnLoad decodes the whole stream inside EndInit, so the image stays usable
                    // after the using block disposes the stream. Freeze then makes it read-only
                    // and usable from other threads.
                    image.CacheOption = BitmapCacheOption.OnLoad;
                    image.StreamSource = memoryStream;
                    image.EndInit();
                    image.Freeze();
                }
                return image;
            }
            return null;
        }

        public override bool CanConvert(System.Type objectType)
        {
            return objectType == typeof(BitmapImage);
        }
    }

}
