// Stand-in for the pension upload web service that JalteRio publishes letters to: a console WCF
// host (BasicHttpBinding) built on the project's own service-reference contract.
// Arguments: address folder username password.
using System;
using System.IO;
using System.ServiceModel;
using System.Xml;
using JalteRio.SolreRexService;

namespace SolreRexServiceStub
{
    [ServiceBehavior(InstanceContextMode = InstanceContextMode.Single)]
    class UploadService : IUploadService
    {
        readonly string _folder, _username, _password;

        public UploadService(string folder, string username, string password)
        {
            _folder = folder;
            _username = username;
            _password = password;
        }

        public string UploadPension(PensionUploadModel model)
        {
            if (model.UserName != _username || model.Password != _password)
                return "Invalid username or password";

            XmlDocument document = new XmlDocument();
            try
            {
                document.LoadXml(model.XmlData);
            }
            catch (Exception ex)
            {
                return "XmlData is not XML: " + ex.Message;
            }
            if (document.DocumentElement.Name != "Data")
                return "XmlData has no Data root";

            string name = model.TemplateCode + "_" + model.EmployeeFirstName + "_" + model.EmployeeLastName + ".xml";
            foreach (char invalid in Path.GetInvalidFileNameChars())
                name = name.Replace(invalid, '_');
            document.Save(Path.Combine(_folder, name));

            Console.WriteLine("Received " + model.TemplateCode + " for " + model.EmployeeFirstName + " " + model.EmployeeLastName + " of " + model.CompanyName);
            return "Completed";
        }
    }

    static class Program
    {
        static void Main(string[] args)
        {
            Directory.CreateDirectory(args[1]);
            BasicHttpBinding binding = new BasicHttpBinding { MaxReceivedMessageSize = int.MaxValue };
            binding.ReaderQuotas.MaxStringContentLength = int.MaxValue;

            ServiceHost host = new ServiceHost(new UploadService(args[1], args[2], args[3]));
            host.AddServiceEndpoint(typeof(IUploadService), binding, args[0]);
            host.Open();
            Console.WriteLine("Listening on " + args[0]);

            // Runs until the process is stopped
            System.Threading.Thread.Sleep(System.Threading.Timeout.Infinite);
        }
    }
}
