using System;
using System.Collections.Generic;
using System.ServiceModel;
using JalteRio.Utilities;

namespace JalteRio
{
    /// <summary>
    /// Builds the web service binding for the controller. Errors are kept in BindingFileErrors and
    /// reported through OEBindingEvent.
    /// </summary>
    public class Binding
    {
        public delegate void BindingEvent(string message);

        public event BindingEvent OEBindingEvent;

        public Enums.BindingSecurityMode WebSecurityMode { get; set; }

        public List<string> BindingFileErrors { get; private set; }

        public Binding()
        {
            WebSecurityMode = Enums.BindingSecurityMode.None;
            BindingFileErrors = new List<string>();
        }

        /// <summary>
        /// A basic HTTP binding whose security mode follows WebSecurityMode, or null on failure.
        /// </summary>
        public BasicHttpBinding GetBinding()
        {
            try
            {
                BasicHttpBinding binding = new BasicHttpBinding();
                binding.Security.Mode = WebSecurityMode == Enums.BindingSecurityMode.Transport ? BasicHttpSecurityMode.Transport : BasicHttpSecurityMode.None;
                return binding;
            }
            catch (Exception ex)
            {
                BindingFileErrors.Add(ex.Message);

                BindingEvent handler = OEBindingEvent;
                if (handler != null)
                    handler(ex.Message);

                return null;
            }
        }
    }
}
