/*
 * Rebuilds a Windows Forms form from an XML file: each Object child of the root element becomes a
 * control, and each Property child sets a property on the form or on the enclosing control.
 * Objects nest through recursion in ReadObject. Property text is turned into typed values by the
 * Decode helpers and applied through TypeDescriptor. Failures are mostly recorded as messages in
 * Errors rather than thrown. Every Button created gets its Click routed to the handler given to
 * Load.
 */
using System;
using System.Collections.Generic;
using System.Windows.Forms;
using System.Reflection;
using System.IO;
using System.Drawing;
using System.Xml;
using System.ComponentModel;


namespace Chipmunk.Plugins.Remoting.Framework
{
    public class Loader
    {
        private Form form;
        /// <summary>
        /// Never cleared, so messages from successive Load calls accumulate in the same list.
        /// </summary>
        private List<string> errors = new List<string>();
        /// <summary>
        /// On Windows CE only Property nodes whose name is in this list are applied.
        /// </summary>
        private List<string> incPPCProps = new List<string>();
        /// <summary>
        /// On other platforms every Property node is applied except those named here, so the Tag
        /// set from EventString in ReadObject is not overwritten by a Tag property.
        /// </summary>
        private List<string> excDesktopProps = new List<string>();
        /// <summary>
        /// The assembly that defines Form; ReadObject resolves type names only in it, so a type
        /// attribute must be a full name such as System.Windows.Forms.Button.
        /// </summary>
        private Assembly WinFormasm = Assembly.Load(typeof(Form).Assembly.FullName);
        private EventHandler buttonClickHandler;

        public List<string> Errors
        {
            get
            {
                return errors;
            }
        }

        public Loader()
        {
            incPPCProps.AddRange(new string[12]{"Anchor", "BackColor", "Dock",
                                                "Enabled", "Font", "ForeColor", "Location",
                                                "Size", "TabIndex", "TabStop", "Text", "Visible"});
            excDesktopProps.AddRange(new string[2] { "Name", "Tag" });
        }

        /// <summary>
        /// Returns without recording an error when the form is null or the file is missing;
        /// otherwise existing controls are removed before the file is read.
        /// </summary>
        public void Load(Form form, string xmlFile, EventHandler buttonClickHandler)
        {
            if (form == null || File.Exists(xmlFile) == false)
                return;

            this.form = form;
            this.buttonClickHandler = buttonClickHandler;
            this.form.Controls.Clear();
            ReadFile(xmlFile, ref errors);
        }

        private void ReadFile(string fileName, ref List<string> errors)
        {
            // Any exception that escapes the helpers below lands in this catch, which stops the
            // loop; nodes handled before it stay applied.
            try
            {
                XmlDocument doc;
                using (StreamReader sr = new StreamReader(fileName, true))
                {

                    doc = new XmlDocument();
                    // A null resolver stops the document from fetching external resources while it
                    // loads.
                    doc.XmlResolver = null;
                    doc.Load(sr);
                }
                // Only direct children of the root are read here; deeper nesting is handled by
                // ReadObject.
                foreach (XmlNode node in doc.DocumentElement.ChildNodes)
                {
                    if (node.Name.Equals("Object"))
                        form.Controls.Add(ReadObject(node, errors));
                    else if (node.Name.Equals("Property"))
                    {
                        if (Environment.OSVersion.Platform == PlatformID.WinCE)
                        {
                            if (incPPCProps.Contains(node.Attributes["name"].Value))
                                ReadProperty(node, form, errors);
                        }
                        else
                        {
                            if (!excDesktopProps.Contains(node.Attributes["name"].Value))
                                ReadProperty(node, form, errors);
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                errors.Add(ex.Message);
            }
        }

        private Control ReadObject(XmlNode node, List<string> errors)
        {
            XmlAttribute typeAttrib = node.Attributes["type"];
            if (typeAttrib == null)
            {
                errors.Add("<Object> tag is missing required type attribute");
                return null;
            }
            Type t = WinFormasm.GetType(typeAttrib.Value);
            if (t == null)
            {
                errors.Add(string.Format("Type {0} could not be loaded.", typeAttrib.Value));
                return null;
            }
            XmlAttribute nameAttrib = node.Attributes["name"];
            XmlAttribute eventString = node.Attributes["EventString"];
            Control c = null;
            // A type that is not a Control yields null, so no name or tag is set on it.
            c = Activator.CreateInstance(t) as Control;
            if (c != null)
            {
                if (nameAttrib != null)
                    c.Name = nameAttrib.Value;

                // The EventString attribute, or an empty string, is kept in Tag, so a click
                // handler can read it from the sender.
                c.Tag = eventString == null ? string.Empty : eventString.Value;
            }
            Control control;
            foreach (XmlNode child in node.ChildNodes)
            {
                if (child.Name.Equals("Object"))
                {
                    // Children are attached through Parent, which builds the nested control tree.
                    control = ReadObject(child, errors);
                    if (control != null)
                        control.Parent = c;
                }
                else if (child.Name.Equals("Property"))
                {
                    if (Environment.OSVersion.Platform == PlatformID.WinCE)
                    {
                        if (incPPCProps.Contains(child.Attributes["name"].Value))
                            ReadProperty(child, c, errors);
                    }
                    else
                    {
                        if (!excDesktopProps.Contains(child.Attributes["name"].Value))
                            ReadProperty(child, c, errors);
                    }
                }
            }

            // The Click hook is added after all properties, so it is in place when the control is
            // returned.
            if (c is Button)
                ((Button)c).Click += new EventHandler(OnButtonClick);

            return c;
        }


        private void ReadProperty(XmlNode node, object instance, List<string> errors)
        {
            XmlAttribute nameAttrib = node.Attributes["name"];
            if (nameAttrib == null)
            {
                errors.Add("Property has no name");
                return;
            }
            // Looks up the property by its name on the instance, through TypeDescriptor.
            PropertyDescriptor property = TypeDescriptor.GetProperties(instance)[nameAttrib.Value];
            if (property == null)
            {
                errors.Add(string.Format("Property {0} does not exist on {1}",
                                                  nameAttrib.Value, instance.GetType().FullName));
                return;
            }
            // Read-only properties are skipped without an error entry.
            if (property.IsReadOnly == false)
            {
                Type t = property.PropertyType;
                object value;
                // Primitive types such as bool or int are parsed by reflection; all others go
                // through the name switch in DecodeComplexType.
                if (t.IsPrimitive)
                    value = DecodePrimitiveType(t, node.InnerText, errors);
                else
                    value = DecodeComplexType(t, node.InnerText, errors);

                try
                {
                    // A null value means DecodeComplexType has no case for the type, and the
                    // property is left unchanged without an error entry.
                    if (value != null)
                        property.SetValue(instance, value);
                }
                catch (Exception ex)
                {
                    errors.Add(ex.Message);
                }
            }
        }

        private object DecodePrimitiveType(Type t, string value, List<string> errors)
        {
            if (t.FullName == "System.String")
                return value;

            object retval;
            try
            {
                // Finds a static Parse(string) method on the type, e.g. Boolean.Parse for a bool
                // property.
                MethodInfo convertMeth = t.GetMethod("Parse", new Type[] { value.GetType() });
                retval = convertMeth.Invoke(null, new object[] { value });
            }
            catch (Exception ex)
            {
                errors.Add(ex.Message);
                // On failure the raw string is returned, so for an int property given "abc"
                // SetValue then fails as well and a second message is recorded.
                retval = value;
            }
            return retval;
        }
        private object DecodeComplexType(Type t, string value, List<string> errors)
        {
            // Chooses a decoder by the full type name; any type not listed returns null.
            switch (t.FullName)
            {
                case "System.Int32":
                    return int.Parse(value);
                case "System.Int64":
                    return long.Parse(value);
                case "System.Int16":
                    return short.Parse(value);
                case "System.Drawing.Color":
                    return DecodeColor(value, errors);

                case "System.Drawing.Point":
                    // Expects "x, y", e.g. "10, 20" gives Point(10, 20); fewer than two parts
                    // throws out of this method.
                    string[] pt = value.Split(",".ToCharArray());
                    Point p = new Point(int.Parse(pt[0].Trim()), int.Parse(pt[1].Trim()));
                    return p;

                case "System.Drawing.Size":
                    string[] sz = value.Split(",".ToCharArray());
                    Size s = new Size(int.Parse(sz[0].Trim()), int.Parse(sz[1].Trim()));
                    return s;

                case "System.String":
                    return value;

                case "System.Drawing.Font":
                    return DecodeFont(value, errors);

                case "System.Windows.Forms.HorizontalAlignment":
                    return DecodeHorizontalAlignment(value);

                case "System.Windows.Forms.FormBorderStyle":
                    return DecodeFormBorderStyle(value);

                case "System.Windows.Forms.DockStyle":
                    return DecodeDockStyle(value);

                case "System.Windows.Forms.BorderStyle":
                    return DecodeBorderStyle(value);

                case "System.Drawing.ContentAlignment":
                    return DecodeContentAlignment(value);

                case "System.Windows.Forms.AnchorStyles":
                    return DecodeAnchorStyles(value);
                default:
                    return null;
            }
        }

        private HorizontalAlignment DecodeHorizontalAlignment(string value)
        {
            // Each enum decoder parses names case-insensitively; for a flags type such as
            // AnchorStyles a comma list like "Top, Left" combines values.
            return (HorizontalAlignment)Enum.Parse(typeof(HorizontalAlignment), value, true);
        }

        private FormBorderStyle DecodeFormBorderStyle(string value)
        {
            return (FormBorderStyle)Enum.Parse(typeof(FormBorderStyle), value, true);

        }

        private BorderStyle DecodeBorderStyle(string value)
        {
            return (BorderStyle)Enum.Parse(typeof(BorderStyle), value, true);
        }

        private ContentAlignment DecodeContentAlignment(string value)
        {
            return (ContentAlignment)Enum.Parse(typeof(ContentAlignment), value, true);
        }

        private DockStyle DecodeDockStyle(string value)
        {
            return (DockStyle)Enum.Parse(typeof(DockStyle), value, true);
        }

        private AnchorStyles DecodeAnchorStyles(string value)
        {
            return (AnchorStyles)Enum.Parse(typeof(AnchorStyles), value, true);
        }

        private Font DecodeFont(string value, List<string> errors)
        {
            // Returned unchanged unless the text splits into exactly three parts, with no error
            // recorded for other counts.
            Font f = new Font("MS Sans Serif", 10.0f, FontStyle.Regular);
            // Spaces are removed first, so "Tahoma, 9pt, style=Bold" becomes
            // "Tahoma,9pt,style=Bold", giving family Tahoma, size 9 and style Bold.
            value = value.Replace(" ", "");
            string[] arr = value.Split(",".ToCharArray());
            FontStyle fs = FontStyle.Regular;
            int size = 10;
            if (arr.Length == 3)
            {
                try
                {
                    arr[1] = arr[1].Replace("pt", "");
                    // An unreadable size records a message and keeps the default of 10.
                    size = Convert.ToInt16(arr[1]);
                }
                catch (Exception ex)
                {
                    errors.Add(ex.Message);
                }
                try
                {
                    arr[2] = arr[2].Replace("style", "");
                    arr[2] = arr[2].Replace("=", "");
                }
                catch (Exception ex)
                {
                    errors.Add(ex.Message);
                }
                // Outside any try, so an unknown style name throws to the caller.
                fs = (FontStyle)Enum.Parse(typeof(FontStyle), arr[2], true);
                f = new Font(arr[0], size, fs);
            }
            return f;
        }
        private Color DecodeColor(string color, List<string> errors)
        {
            Color clr = Color.Black;
            // Text without a comma is treated as a named colour, e.g. "Red", read from the static
            // Color property of that name.
            if (color.IndexOf(",") == -1)
            {
                try
                {
                    return (Color)typeof(Color).GetProperty(color, BindingFlags.Static | BindingFlags.Public).GetValue(null, null);
                }
                catch
                {
                    // An unknown name makes GetProperty return null, and the resulting exception
                    // lands here; Black is returned.
                    errors.Add(string.Format("Color {0} not recognised", color));

                }
            }
            else
            {
                string[] colorArray = color.Split(",".ToCharArray());
                int r;
                int g;
                int b;
                // Expects exactly three numbers, e.g. "255,128,0"; any other count returns Black
                // without a message.
                if (colorArray.Length == 3)
                {
                    r = int.Parse(colorArray[0]);
                    g = int.Parse(colorArray[1]);
                    b = int.Parse(colorArray[2]);
                    try
                    {
                        clr = Color.FromArgb(r, g, b);
                        return clr;
                    }
                    catch (Exception ex)
                    {
                        // FromArgb rejects components outside 0 to 255; the message is recorded
                        // and Black is returned.
                        errors.Add(ex.Message);
                    }
                }
            }
            return clr;
        }

        private void OnButtonClick(object sender, EventArgs e)
        {
            // The handler field is read at click time, so it is the one passed to the most recent
            // Load; the button itself is passed on as the sender.
            if (buttonClickHandler != null)
                buttonClickHandler(sender, e);
        }

    }
}
