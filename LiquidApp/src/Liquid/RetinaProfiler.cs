namespace Liquid {
/// Retina profiling goodies
public class RetinaProfiler {
    /// Return the approximate FPS performance of this system
    public static int? FPSPerformance() {
        unsafe {
            int perf;
            using Result res = new Result(LiquidFFI.Methods.liquid_server_test_retina_performances(&perf));
            if (!res.IsOk) {
                Logger.ErrorMessage("Retina performance test failed");
                return null;
            }

            return perf;
        }
    }
}
}
