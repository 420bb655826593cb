using JalteRio.Utilities;
using JalteRio.Validation;
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Xml;
using System.Xml.Serialization;

namespace JalteRio.Letters
{
    [Serializable]
    [XmlRoot("Data")]
    public class LetterL0 : Letter
    {
        // Made once and kept: a serializer made with extra types is not cached by the framework.
        private static XmlSerializer _serializer;

        [XmlElement(ElementName = "StagingDate")]
        public string StagingDate { get { return _StagingDate.ToShortDateString(); } set { } }


        /// <summary>
        /// The parameterless constructor is required by XmlSerializer and leaves the letter type
        /// unset.
        /// </summary>
        public LetterL0()
        { }

        public LetterL0(int ID)
            : base(ID)
        {
            _eLetterType = Enums.LetterTypes.L0;
            _letterType = "L0";
        }

        internal override void PopulateInternalElements(Company company, Employee employee)
        {
            base.PopulateInternalElements(company, employee);
        }

        internal override string SerializeLetter(Company company, Employee employee)
        {
            string serializedXML = string.Empty;
            try
            {

                // ArrayList and PensionProvider are passed as extra known types so members holding
                // them can be serialized without an error.
                Type[] types = new Type[] { typeof(ArrayList), typeof(PensionProvider) };
                XmlDocument doc = new XmlDocument();
                XmlSerializer xSer = _serializer ?? (_serializer = new XmlSerializer(typeof(LetterL0), types));

                using (MemoryStream memStream = new MemoryStream())
                {
                    // Serialize the C# object into XML document
                    xSer.Serialize(memStream, this);

                    // The stream must be rewound before loading, or the XmlDocument would read
                    // from the end and find no content.
                    memStream.Position = 0;
                    doc.Load(memStream);
                    serializedXML = doc.InnerXml;
                    memStream.Close();
                }
            }
            catch (Exception ex)
            {
                // A serialization failure is written to the console and kept in Message, and an
                // empty string is returned to the caller.
                Console.WriteLine(ex.Message);
                Message = ex.Message;
            }
            return serializedXML;
        }

        internal override List<ValidationError> Validate()
        {
            return base.Validate();
        }
    }

}
