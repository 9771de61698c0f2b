// Stand-in for System.ServiceProcess.ServiceController and the headset runtime's service, which
// do not run here: the status is kept in memory and starts as Running, unless the environment
// variable of the service's name (OVRService) says Stopped.
using System;

namespace System.ServiceProcess {
	public enum ServiceControllerStatus { Stopped = 1, Running = 4 }

	public class ServiceController : IDisposable {
		readonly string name;

		public ServiceController(string name) {
			this.name = name;
			Status = Environment.GetEnvironmentVariable(name) == "Stopped" ? ServiceControllerStatus.Stopped : ServiceControllerStatus.Running;
		}

		public ServiceControllerStatus Status { get; private set; }

		public void Stop() {
			Status = ServiceControllerStatus.Stopped;
			Console.WriteLine(name + " stopped");
		}

		public void Start() {
			Status = ServiceControllerStatus.Running;
			Console.WriteLine(name + " started");
		}

		public void Dispose() {
		}

		public void WaitForStatus(ServiceControllerStatus desiredStatus, TimeSpan timeout) {
			if (Status != desiredStatus) throw new TimeoutException();
		}
	}
}
