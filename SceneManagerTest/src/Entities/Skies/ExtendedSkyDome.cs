using System;
using System.Globalization;
using System.Xml.Linq;
using Firefly;
using Firefly.Entities.Skies;
using Firefly.ExtensionMethods;
using Firefly.Input;
using Microsoft.Xna.Framework;

namespace SceneManagerTest.Entities.Skies
{
    /// <summary>
    /// Sky dome whose sun angle Theta is turned by the mouse wheel; the button and axis handlers do
    /// nothing, so only the scroll wheel changes it.
    /// </summary>
    public class ExtendedSkyDome : SkyDome, IMouseMapProcessor, IMouseScrollWheelMapProcessor, IMouseButtonMapProcessor, IMouseAxisMapProcessor
    {
        #region Constructors
        /// <summary>
        /// Creates a new instance of the ExtendedSkyDome
        /// </summary>
        public ExtendedSkyDome() {}

        /// <summary>
        /// Creates a new instance of the ExtendedSkyDome
        /// </summary>
        /// <param name="properties">The properties of the SkyDome</param>
        public ExtendedSkyDome(SkyDomeProperties properties) : base(properties) {}
        #endregion

        #region IMouseScrollWheelMapProcessor Methods
        /// <summary>
        /// Method that implements the ProcessScrollMap method of the IMouseScrollWheelMapProcessor interface
        /// </summary>
        /// <param name="map">A MouseScrollWheelMap that is calling out to its processor</param>
        public void ProcessScrollMap(MouseScrollWheelMap map)
        {
            // Each call either wraps Theta back into 0..2π or applies the scroll, never both, so a
            // tick that lands on a wrap is dropped. A ScrollDelta of 120 adds 0.06 rad, and Theta
            // can overshoot 2π by up to one step before the next call wraps it.
            if (Theta > MathHelper.TwoPi)
                Theta -= MathHelper.TwoPi;
            else if (Theta < 0)
                Theta = MathHelper.TwoPi + Theta;
            else
                Theta += 0.0005f * map.ScrollDelta;
        }
        #endregion

        #region IMouseButtonMapProcessor Methods
        /// <summary>
        /// Method that implements the ProcessButtonMap method of the IMouseButtonMapProcessor interface
        /// </summary>
        /// <param name="map">A MouseButtonMap that is calling out to its processor</param>
        public void ProcessButtonMap(MouseButtonMap map)
        {
            
        }
        #endregion

        #region IMouseAxisMapProcessor Methods
        /// <summary>
        /// Method that implements the ProcessAxisMap method of the IMouseAxisMapProcessor interface
        /// </summary>
        /// <param name="map">A MouseAxisMap that is calling out to its processor</param>
        public void ProcessAxisMap(MouseAxisMap map)
        {
            
        }
        #endregion

        #region ISerializable Methods
        /// <summary>
        /// Loads this instance from an XElement Node that was obtained 
        /// through an outside source such as a file or database
        /// </summary>
        /// <param name="element">The XElement node</param>
        public override void Load(XElement element)
        {
            // A null element or one without a SubType attribute leaves the properties and state
            // unchanged.
            if (element != null && element.Attribute("SubType") != null)
            {
                // Only the "ExtendedSkyDome" subtype is read; any other value is ignored without
                // error.
                if (element.Attribute("SubType").Value == "ExtendedSkyDome")
                {
                    //Load the SkyDomeProperties.
                    Properties = new SkyDomeProperties();
                    // Every child element below must be present, or Value throws on null, and the
                    // numbers, written with a dot for decimals whatever the culture, throw on bad
                    // text.
                    Properties.CloudCover = float.Parse(element.Element("CloudCover").Value, CultureInfo.InvariantCulture);
                    Properties.CloudSharpness = float.Parse(element.Element("CloudSharpness").Value, CultureInfo.InvariantCulture);
                    Properties.DomeSize = Int32.Parse(element.Element("DomeSize").Value);
                    Properties.Exposure = float.Parse(element.Element("Exposure").Value, CultureInfo.InvariantCulture);
                    Properties.GlowTexture = element.Element("GlowTexture").Value;
                    Properties.InverseCloudVelocity = float.Parse(element.Element("InverseCloudVelocity").Value, CultureInfo.InvariantCulture);
                    Properties.MoonTexture = element.Element("MoonTexture").Value;
                    Properties.NumberOfSamples = Int32.Parse(element.Element("NumberOfSamples").Value);
                    Properties.NumberOfTiles = float.Parse(element.Element("NumberOfTiles").Value, CultureInfo.InvariantCulture);
                    Properties.RealTime = Boolean.Parse(element.Element("RealTime").Value);
                    Properties.StarfieldTexture = element.Element("StarfieldTexture").Value;
                    // The Vector3 Parse extension returns the parsed vector; the new Vector3 only
                    // serves as the receiver.
                    Properties.SunlightDirection = new Vector3().Parse(element.Element("SunlightDirection").Value);
                    Properties.Wavelength = new Vector3().Parse(element.Element("Wavelength").Value);
                    Properties.FogDensity = float.Parse(element.Element("FogDensity").Value, CultureInfo.InvariantCulture);
                    Properties.FogColor = new Vector3().Parse(element.Element("FogColor").Value);
                    Properties.Theta = float.Parse(element.Element("Theta").Value, CultureInfo.InvariantCulture);
                    Properties.Phi = float.Parse(element.Element("Phi").Value, CultureInfo.InvariantCulture);

                    // The parsed values are copied onto the live fields, since rendering reads
                    // those and not Properties.
                    RealTime = Properties.RealTime;

                    Theta = Properties.Theta;
                    Phi = Properties.Phi;

                    // The dome size goes into the base field directly.
                    _domeSize = Properties.DomeSize;

                    SunlightDirection = Properties.SunlightDirection;
                    FogDensity = Properties.FogDensity;
                    FogColor = Properties.FogColor;
                }
            }
        }

        /// <summary>
        /// Saves this instance into an XElement node that can be written to an outside file or database
        /// </summary>
        /// <returns>The XElement.</returns>
        public override XElement Save()
        {
            // Returns null, so this sky is not written back when the scene is saved.
            return null;
        }
        #endregion
    }
}
