using System.IO;
using System.Xml.Serialization;
using Microsoft.Xna.Framework.Content;

namespace ImportData
{
    /// <summary>
    /// Reads the game's data assets: an .xnb whose one string holds the XmlSerializer form of T.
    /// tools/make_content.py writes them from the .xml files under Content/.
    /// </summary>
    public class XmlContentReader<T> : ContentTypeReader<T>
    {
        protected override T Read(ContentReader input, T existingInstance)
        {
            using (StringReader text = new StringReader(input.ReadString()))
            {
                return (T)new XmlSerializer(typeof(T)).Deserialize(text);
            }
        }
    }
}
