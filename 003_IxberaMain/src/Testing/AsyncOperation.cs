using System;
using System.Threading;
using Ixbera.Base;
using Ixbera.Base.Async;
using Ixbera.Main;
using Ixbera.Main.Binding;
using Ixbera.Main.Input;
using Ixbera.Main.Engine;
using Ixbera.Main.Data;

namespace Ixbera.Main.Testing {
  public static class AsyncOperation {
    /// <summary>Returns a task that will wait for the specified number of seconds.</summary>
    public static ITask Wait(double seconds) {
      // The wait runs on a parallel task and only ends by counting down or by cancellation.
      return new ParallelTask("Wait", execution => {
        double milliseconds = seconds * 1000;
        double countdown = milliseconds;
        // Ticks of 100 ms, so 1.5 seconds takes 15 ticks and progress rises by about 0.067 each;
        // zero or negative seconds skip the loop.
        while(countdown > 0) {
          Thread.Sleep(100);
          countdown -= 100;
          execution.Progress = 1 - countdown / milliseconds;
          execution.CheckStatus();  //check for user cancellation every 0.1 seconds
        } 
        execution.Result = TaskResult.Success;
      });
    }
  }
}
