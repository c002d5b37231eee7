namespace MyPhone.Resources {
    using System;
    
    
    [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
    [global::System.CodeDom.Compiler.GeneratedCodeAttribute("System.Resources.Tools.StronglyTypedResourceBuilder", "4.0.0.0")]
    public class AppResources {
        
        private static global::System.Resources.ResourceManager resourceMan;
        
        private static global::System.Globalization.CultureInfo resourceCulture;
        
        public AppResources() {
        }
        
        [global::System.ComponentModel.EditorBrowsableAttribute(global::System.ComponentModel.EditorBrowsableState.Advanced)]
        public static global::System.Resources.ResourceManager ResourceManager {
            get {
                if (object.ReferenceEquals(resourceMan, null)) {
                    global::System.Resources.ResourceManager temp = new global::System.Resources.ResourceManager("MyPhone.Resources.AppResources", typeof(AppResources).Assembly);
                    resourceMan = temp;
                }
                return resourceMan;
            }
        }
        
        [global::System.ComponentModel.EditorBrowsableAttribute(global::System.ComponentModel.EditorBrowsableState.Advanced)]
        public static global::System.Globalization.CultureInfo Culture {
            get {
                return resourceCulture;
            }
            set {
                resourceCulture = value;
            }
        }
        
        public static string About {
            get {
                return ResourceManager.GetString("About", resourceCulture);
            }
        }
        
        public static string About10Seconds {
            get {
                return ResourceManager.GetString("About10Seconds", resourceCulture);
            }
        }
        
        public static string Accelerometer {
            get {
                return ResourceManager.GetString("Accelerometer", resourceCulture);
            }
        }
        
        public static string AccentColor {
            get {
                return ResourceManager.GetString("AccentColor", resourceCulture);
            }
        }
        
        public static string Available {
            get {
                return ResourceManager.GetString("Available", resourceCulture);
            }
        }
        
        public static string AvailableFreeSpace {
            get {
                return ResourceManager.GetString("AvailableFreeSpace", resourceCulture);
            }
        }
        
        public static string Background {
            get {
                return ResourceManager.GetString("Background", resourceCulture);
            }
        }

        public static string Battery {
            get {
                return ResourceManager.GetString("Battery", resourceCulture);
            }
        }
        
        public static string CellularData {
            get {
                return ResourceManager.GetString("CellularData", resourceCulture);
            }
        }
        
        public static string CellularDataRoaming {
            get {
                return ResourceManager.GetString("CellularDataRoaming", resourceCulture);
            }
        }
        
        public static string CellularMobileOperator {
            get {
                return ResourceManager.GetString("CellularMobileOperator", resourceCulture);
            }
        }
        
        public static string Close {
            get {
                return ResourceManager.GetString("Close", resourceCulture);
            }
        }
        
        public static string Closed {
            get {
                return ResourceManager.GetString("Closed", resourceCulture);
            }
        }
        
        public static string CLRVersion {
            get {
                return ResourceManager.GetString("CLRVersion", resourceCulture);
            }
        }
        
        public static string Compass {
            get {
                return ResourceManager.GetString("Compass", resourceCulture);
            }
        }
        
        public static string ContinuousWorkingTime {
            get {
                return ResourceManager.GetString("ContinuousWorkingTime", resourceCulture);
            }
        }
        
        public static string CPUFloatTest {
            get {
                return ResourceManager.GetString("CPUFloatTest", resourceCulture);
            }
        }
        
        public static string CPUIntTest {
            get {
                return ResourceManager.GetString("CPUIntTest", resourceCulture);
            }
        }
        
        public static string CPUTest {
            get {
                return ResourceManager.GetString("CPUTest", resourceCulture);
            }
        }
        
        public static string Dark {
            get {
                return ResourceManager.GetString("Dark", resourceCulture);
            }
        }
        
        public static string Days {
            get {
                return ResourceManager.GetString("Days", resourceCulture);
            }
        }
        
        public static string Denied {
            get {
                return ResourceManager.GetString("Denied", resourceCulture);
            }
        }
        
        public static string DeviceFirmwareVersion {
            get {
                return ResourceManager.GetString("DeviceFirmwareVersion", resourceCulture);
            }
        }
        
        public static string DeviceHardwareVersion {
            get {
                return ResourceManager.GetString("DeviceHardwareVersion", resourceCulture);
            }
        }
        
        public static string DeviceInfo {
            get {
                return ResourceManager.GetString("DeviceInfo", resourceCulture);
            }
        }
        
        public static string DeviceManufacturer {
            get {
                return ResourceManager.GetString("DeviceManufacturer", resourceCulture);
            }
        }
        
        public static string DeviceName {
            get {
                return ResourceManager.GetString("DeviceName", resourceCulture);
            }
        }
        
        public static string DeviceTotalMemory {
            get {
                return ResourceManager.GetString("DeviceTotalMemory", resourceCulture);
            }
        }
        
        public static string DeviceUniqueId {
            get {
                return ResourceManager.GetString("DeviceUniqueId", resourceCulture);
            }
        }
        
        public static string External {
            get {
                return ResourceManager.GetString("External", resourceCulture);
            }
        }
        
        public static string FailedToGetIp {
            get {
                return ResourceManager.GetString("FailedToGetIp", resourceCulture);
            }
        }
        
        public static string FailedToLaunch {
            get {
                return ResourceManager.GetString("FailedToLaunch", resourceCulture);
            }
        }
        
        public static string FMRadio {
            get {
                return ResourceManager.GetString("FMRadio", resourceCulture);
            }
        }
        
        public static string Friday {
            get {
                return ResourceManager.GetString("Friday", resourceCulture);
            }
        }
        
        public static string FrontFacingCamera {
            get {
                return ResourceManager.GetString("FrontFacingCamera", resourceCulture);
            }
        }
        
        public static string GPS {
            get {
                return ResourceManager.GetString("GPS", resourceCulture);
            }
        }
        
        public static string Gyroscope {
            get {
                return ResourceManager.GetString("Gyroscope", resourceCulture);
            }
        }
        
        public static string HighAccuracy {
            get {
                return ResourceManager.GetString("HighAccuracy", resourceCulture);
            }
        }
        
        public static string Hours {
            get {
                return ResourceManager.GetString("Hours", resourceCulture);
            }
        }
        
        public static string Initializing {
            get {
                return ResourceManager.GetString("Initializing", resourceCulture);
            }
        }
        
        public static string IPAddress {
            get {
                return ResourceManager.GetString("IPAddress", resourceCulture);
            }
        }
        
        public static string Language {
            get {
                return ResourceManager.GetString("Language", resourceCulture);
            }
        }
        
        public static string LastBootTime {
            get {
                return ResourceManager.GetString("LastBootTime", resourceCulture);
            }
        }
        
        public static string Latitude {
            get {
                return ResourceManager.GetString("Latitude", resourceCulture);
            }
        }
        
        public static string Launching {
            get {
                return ResourceManager.GetString("Launching", resourceCulture);
            }
        }
        
        public static string Light {
            get {
                return ResourceManager.GetString("Light", resourceCulture);
            }
        }
        
        public static string LiveID {
            get {
                return ResourceManager.GetString("LiveID", resourceCulture);
            }
        }
        
        public static string Longitude {
            get {
                return ResourceManager.GetString("Longitude", resourceCulture);
            }
        }
        
        public static string LowAccuracy {
            get {
                return ResourceManager.GetString("LowAccuracy", resourceCulture);
            }
        }
        
        public static string MicrophoneCount {
            get {
                return ResourceManager.GetString("MicrophoneCount", resourceCulture);
            }
        }
        
        public static string Minutes {
            get {
                return ResourceManager.GetString("Minutes", resourceCulture);
            }
        }
        
        public static string Monday {
            get {
                return ResourceManager.GetString("Monday", resourceCulture);
            }
        }
        
        public static string MoreThan {
            get {
                return ResourceManager.GetString("MoreThan", resourceCulture);
            }
        }
        
        public static string MultiTouch {
            get {
                return ResourceManager.GetString("MultiTouch", resourceCulture);
            }
        }
        
        public static string NetworkAvailable {
            get {
                return ResourceManager.GetString("NetworkAvailable", resourceCulture);
            }
        }
        
        public static string NetworkInfo {
            get {
                return ResourceManager.GetString("NetworkInfo", resourceCulture);
            }
        }
        
        public static string NetworkInterfaceType {
            get {
                return ResourceManager.GetString("NetworkInterfaceType", resourceCulture);
            }
        }
        
        public static string NetworkUnavailable {
            get {
                return ResourceManager.GetString("NetworkUnavailable", resourceCulture);
            }
        }
        
        public static string NoData {
            get {
                return ResourceManager.GetString("NoData", resourceCulture);
            }
        }
        
        public static string NotSupport {
            get {
                return ResourceManager.GetString("NotSupport", resourceCulture);
            }
        }
        
        public static string Off {
            get {
                return ResourceManager.GetString("Off", resourceCulture);
            }
        }
        
        public static string OfUsers {
            get {
                return ResourceManager.GetString("OfUsers", resourceCulture);
            }
        }
        
        public static string On {
            get {
                return ResourceManager.GetString("On", resourceCulture);
            }
        }
        
        public static string OSVersion {
            get {
                return ResourceManager.GetString("OSVersion", resourceCulture);
            }
        }
        
        public static string PerformanceScore {
            get {
                return ResourceManager.GetString("PerformanceScore", resourceCulture);
            }
        }
        
        public static string PerformanceTop {
            get {
                return ResourceManager.GetString("PerformanceTop", resourceCulture);
            }
        }
        
        public static string PhoneTop {
            get {
                return ResourceManager.GetString("PhoneTop", resourceCulture);
            }
        }
        
        public static string PhysicalHardwareKeyboard {
            get {
                return ResourceManager.GetString("PhysicalHardwareKeyboard", resourceCulture);
            }
        }
        
        public static string PopularityTop {
            get {
                return ResourceManager.GetString("PopularityTop", resourceCulture);
            }
        }
        
        public static string PowerSource {
            get {
                return ResourceManager.GetString("PowerSource", resourceCulture);
            }
        }
        
        public static string PrimaryCamera {
            get {
                return ResourceManager.GetString("PrimaryCamera", resourceCulture);
            }
        }
        
        public static string PrivacyStatement {
            get {
                return ResourceManager.GetString("PrivacyStatement", resourceCulture);
            }
        }
        
        public static string PrivacyStatementContent {
            get {
                return ResourceManager.GetString("PrivacyStatementContent", resourceCulture);
            }
        }
        
        public static string RateMe {
            get {
                return ResourceManager.GetString("RateMe", resourceCulture);
            }
        }
        
        public static string Ready {
            get {
                return ResourceManager.GetString("Ready", resourceCulture);
            }
        }
        
        public static string RefreshPhoneTop {
            get {
                return ResourceManager.GetString("RefreshPhoneTop", resourceCulture);
            }
        }
        
        public static string RemoteError {
            get {
                return ResourceManager.GetString("RemoteError", resourceCulture);
            }
        }
        
        public static string Saturday {
            get {
                return ResourceManager.GetString("Saturday", resourceCulture);
            }
        }
        
        public static string ScoreTop {
            get {
                return ResourceManager.GetString("ScoreTop", resourceCulture);
            }
        }
        
        public static string Seconds {
            get {
                return ResourceManager.GetString("Seconds", resourceCulture);
            }
        }
        
        public static string StartTest {
            get {
                return ResourceManager.GetString("StartTest", resourceCulture);
            }
        }
        
        public static string StartVibrate {
            get {
                return ResourceManager.GetString("StartVibrate", resourceCulture);
            }
        }
        
        public static string State {
            get {
                return ResourceManager.GetString("State", resourceCulture);
            }
        }
        
        public static string StopVibrate {
            get {
                return ResourceManager.GetString("StopVibrate", resourceCulture);
            }
        }

        public static string SummaryInfo {
            get {
                return ResourceManager.GetString("SummaryInfo", resourceCulture);
            }
        }
        
        public static string Sunday {
            get {
                return ResourceManager.GetString("Sunday", resourceCulture);
            }
        }
        
        public static string Support {
            get {
                return ResourceManager.GetString("Support", resourceCulture);
            }
        }
        
        public static string SystemInfo {
            get {
                return ResourceManager.GetString("SystemInfo", resourceCulture);
            }
        }
        
        public static string Thursday {
            get {
                return ResourceManager.GetString("Thursday", resourceCulture);
            }
        }
        
        public static string Time {
            get {
                return ResourceManager.GetString("Time", resourceCulture);
            }
        }
        
        public static string TimeZone {
            get {
                return ResourceManager.GetString("TimeZone", resourceCulture);
            }
        }
        
        public static string Title {
            get {
                return ResourceManager.GetString("Title", resourceCulture);
            }
        }
        
        public static string TouchPoint {
            get {
                return ResourceManager.GetString("TouchPoint", resourceCulture);
            }
        }
        
        public static string Tuesday {
            get {
                return ResourceManager.GetString("Tuesday", resourceCulture);
            }
        }
        
        public static string Unavailable {
            get {
                return ResourceManager.GetString("Unavailable", resourceCulture);
            }
        }
        
        public static string VibrateController {
            get {
                return ResourceManager.GetString("VibrateController", resourceCulture);
            }
        }
        
        public static string Vibrator {
            get {
                return ResourceManager.GetString("Vibrator", resourceCulture);
            }
        }
        
        public static string IxleroAppsList {
            get {
                return ResourceManager.GetString("IxleroAppsList", resourceCulture);
            }
        }
        
        public static string Wednesday {
            get {
                return ResourceManager.GetString("Wednesday", resourceCulture);
            }
        }
        
        public static string WIFI {
            get {
                return ResourceManager.GetString("WIFI", resourceCulture);
            }
        }
        
        public static string XAxis {
            get {
                return ResourceManager.GetString("XAxis", resourceCulture);
            }
        }
        
        public static string YAxis {
            get {
                return ResourceManager.GetString("YAxis", resourceCulture);
            }
        }
        
        public static string YourPhone {
            get {
                return ResourceManager.GetString("YourPhone", resourceCulture);
            }
        }
        
        public static string ZAxis {
            get {
                return ResourceManager.GetString("ZAxis", resourceCulture);
            }
        }
    }
}
