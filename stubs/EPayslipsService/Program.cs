// Stand-in for the payslip upload web service that EPayslipConsole publishes to: a console WCF
// host (BasicHttpBinding) built on the project's own service-reference contract.
// Arguments: address folder username password.
using System;
using System.IO;
using System.ServiceModel;
using System.Text;
using EPayslipConsole.EPayslipsService;

namespace EPayslipsServiceStub
{
    [ServiceBehavior(InstanceContextMode = InstanceContextMode.Single, IncludeExceptionDetailInFaults = true)]
    class PayrollDFFileService : IPayrollDFFileService
    {
        readonly string _folder, _username, _password;

        public PayrollDFFileService(string folder, string username, string password)
        {
            _folder = folder;
            _username = username;
            _password = password;
        }

        public void UploadFile(RemoteFileInfoWithCredentials fileInfo)
        {
            CheckCredentials(fileInfo.Username, fileInfo.Password);
            Save(fileInfo);
        }

        public void UploadFiles(FileCollectionWithCredentials request)
        {
            CheckCredentials(request.Username, request.Password);
            foreach (RemoteFileInfo fileInfo in request.Files)
                Save(fileInfo);
        }

        void CheckCredentials(string username, string password)
        {
            if (username != _username || password != _password)
                throw new FaultException("Invalid username or password");
        }

        void Save(RemoteFileInfo fileInfo)
        {
            string path = Path.Combine(_folder, fileInfo.FileName);
            File.WriteAllBytes(path, fileInfo.FileByteStream);

            StringBuilder metadata = new StringBuilder();
            metadata.AppendLine("ClientReference=" + fileInfo.ClientReference);
            foreach (FileMetadata item in fileInfo.Metadata ?? new FileMetadata[0])
                metadata.AppendLine(item.key + "=" + item.value);
            File.WriteAllText(path + ".txt", metadata.ToString());

            Console.WriteLine("Received " + fileInfo.FileName + " (" + fileInfo.FileByteStream.Length + " bytes) for " + fileInfo.ClientReference);
        }
    }

    static class Program
    {
        static void Main(string[] args)
        {
            Directory.CreateDirectory(args[1]);
            BasicHttpBinding binding = new BasicHttpBinding { MaxReceivedMessageSize = int.MaxValue };
            binding.ReaderQuotas.MaxArrayLength = int.MaxValue;

            ServiceHost host = new ServiceHost(new PayrollDFFileService(args[1], args[2], args[3]));
            host.AddServiceEndpoint(typeof(IPayrollDFFileService), binding, args[0]);
            host.Open();
            Console.WriteLine("Listening on " + args[0]);

            // Runs until the process is stopped
            System.Threading.Thread.Sleep(System.Threading.Timeout.Infinite);
        }
    }
}
