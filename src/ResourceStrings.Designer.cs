/// <summary>
///   A strongly-typed resource class, for looking up localized strings, etc.
/// </summary>
[global::System.CodeDom.Compiler.GeneratedCodeAttribute("System.Resources.Tools.StronglyTypedResourceBuilder", "16.0.0.0")]
[global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
internal sealed class ResourceStrings {
    
    private static global::System.Resources.ResourceManager resourceMan;
    
    private static global::System.Globalization.CultureInfo resourceCulture;
    
    [global::System.Diagnostics.CodeAnalysis.SuppressMessageAttribute("Microsoft.Performance", "CA1811:AvoidUncalledPrivateCode")]
    internal ResourceStrings() {
    }
    
    internal static global::System.Resources.ResourceManager GetResourceManager() {
        if (object.ReferenceEquals(resourceMan, null)) {
            resourceMan = new global::System.Resources.ResourceManager(StringTable.Get(-2033473545), typeof(ResourceStrings).Assembly);
        }
        return resourceMan;
    }
    
    /// <summary>
    ///   زبانی را که منابع محلی‌سازی شده‌ی فعلی استفاده می‌کنند، برای تمام منابعی که
    ///   این کلاس منابع را خوانده‌ می‌شوند، بازنویسی می‌کند.
    /// </summary>
    internal static global::System.Globalization.CultureInfo GetCulture() {
        return resourceCulture;
    }
    
    internal static void SetCulture(global::System.Globalization.CultureInfo culture) {
        resourceCulture = culture;
    }
    
    internal static string GetText001() {
        return GetResourceManager().GetString(StringTable.Get(-2033468948), resourceCulture);
    }
    
    internal static string GetText002() {
        return GetResourceManager().GetString(StringTable.Get(-2033468970), resourceCulture);
    }
    
    internal static string GetText003() {
        return GetResourceManager().GetString(StringTable.Get(-2033468872), resourceCulture);
    }
    
    internal static string GetText004() {
        return GetResourceManager().GetString(StringTable.Get(-2033468890), resourceCulture);
    }
    
    internal static string GetText005() {
        return GetResourceManager().GetString(StringTable.Get(-2033468909), resourceCulture);
    }
    
    internal static string GetText006() {
        return GetResourceManager().GetString(StringTable.Get(-2033468809), resourceCulture);
    }
    
    internal static string GetText007() {
        return GetResourceManager().GetString(StringTable.Get(-2033468851), resourceCulture);
    }
    
    internal static string GetText008() {
        return GetResourceManager().GetString(StringTable.Get(-2033468864), resourceCulture);
    }
    
    internal static string GetText009() {
        return GetResourceManager().GetString(StringTable.Get(-2033468747), resourceCulture);
    }
    
    internal static string GetText010() {
        return GetResourceManager().GetString(StringTable.Get(-2033468758), resourceCulture);
    }
    
    internal static string GetText011() {
        return GetResourceManager().GetString(StringTable.Get(-2033468773), resourceCulture);
    }
    
    internal static string GetText012() {
        return GetResourceManager().GetString(StringTable.Get(-2033468789), resourceCulture);
    }
    
    internal static string GetText013() {
        return GetResourceManager().GetString(StringTable.Get(-2033468683), resourceCulture);
    }
    
    internal static string GetText014() {
        return GetResourceManager().GetString(StringTable.Get(-2033468703), resourceCulture);
    }
    
    internal static string GetText015() {
        return GetResourceManager().GetString(StringTable.Get(-2033468716), resourceCulture);
    }
    
    internal static string GetText016() {
        return GetResourceManager().GetString(StringTable.Get(-2033468626), resourceCulture);
    }
    
    internal static string GetText017() {
        return GetResourceManager().GetString(StringTable.Get(-2033468654), resourceCulture);
    }
    
    internal static string GetText018() {
        return GetResourceManager().GetString(StringTable.Get(-2033468555), resourceCulture);
    }
    
    internal static string GetText019() {
        return GetResourceManager().GetString(StringTable.Get(-2033468566), resourceCulture);
    }
    
    internal static string GetText020() {
        return GetResourceManager().GetString(StringTable.Get(-2033468592), resourceCulture);
    }
    
    internal static string GetText021() {
        return GetResourceManager().GetString(StringTable.Get(-2033468481), resourceCulture);
    }
    
    internal static string GetText022() {
        return GetResourceManager().GetString(StringTable.Get(-2033468519), resourceCulture);
    }
    
    internal static string GetText023() {
        return GetResourceManager().GetString(StringTable.Get(-2033468535), resourceCulture);
    }
    
    internal static string GetText024() {
        return GetResourceManager().GetString(StringTable.Get(-2033468419), resourceCulture);
    }
    
    internal static string GetText025() {
        return GetResourceManager().GetString(StringTable.Get(-2033468436), resourceCulture);
    }
    
    internal static string GetText026() {
        return GetResourceManager().GetString(StringTable.Get(-2033468446), resourceCulture);
    }
    
    internal static string GetText027() {
        return GetResourceManager().GetString(StringTable.Get(-2033468469), resourceCulture);
    }
    
    internal static string GetText028() {
        return GetResourceManager().GetString(StringTable.Get(-2033470422), resourceCulture);
    }
    
    internal static string GetText029() {
        return GetResourceManager().GetString(StringTable.Get(-2033470458), resourceCulture);
    }
    
    internal static string GetText030() {
        return GetResourceManager().GetString(StringTable.Get(-2033470368), resourceCulture);
    }
    
    internal static string GetText031() {
        return GetResourceManager().GetString(StringTable.Get(-2033470400), resourceCulture);
    }
    
    internal static string GetText032() {
        return GetResourceManager().GetString(StringTable.Get(-2033470288), resourceCulture);
    }
    
    internal static string GetText033() {
        return GetResourceManager().GetString(StringTable.Get(-2033470311), resourceCulture);
    }
    
    internal static string GetText034() {
        return GetResourceManager().GetString(StringTable.Get(-2033470329), resourceCulture);
    }
    
    internal static string GetText035() {
        return GetResourceManager().GetString(StringTable.Get(-2033470218), resourceCulture);
    }
    
    internal static string GetText036() {
        return GetResourceManager().GetString(StringTable.Get(-2033470249), resourceCulture);
    }
    
    internal static string GetText037() {
        return GetResourceManager().GetString(StringTable.Get(-2033470266), resourceCulture);
    }
    
    internal static string GetText038() {
        return GetResourceManager().GetString(StringTable.Get(-2033470169), resourceCulture);
    }
    
    internal static string GetText039() {
        return GetResourceManager().GetString(StringTable.Get(-2033470194), resourceCulture);
    }
    
    internal static string GetText040() {
        return GetResourceManager().GetString(StringTable.Get(-2033470095), resourceCulture);
    }
    
    internal static string GetText041() {
        return GetResourceManager().GetString(StringTable.Get(-2033470123), resourceCulture);
    }
    
    internal static string GetText042() {
        return GetResourceManager().GetString(StringTable.Get(-2033470018), resourceCulture);
    }
    
    internal static string GetText043() {
        return GetResourceManager().GetString(StringTable.Get(-2033470041), resourceCulture);
    }
    
    internal static string GetText044() {
        return GetResourceManager().GetString(StringTable.Get(-2033470068), resourceCulture);
    }
    
    internal static string GetText045() {
        return GetResourceManager().GetString(StringTable.Get(-2033470079), resourceCulture);
    }
    
    internal static string GetText046() {
        return GetResourceManager().GetString(StringTable.Get(-2033469967), resourceCulture);
    }
    
    internal static string GetText047() {
        return GetResourceManager().GetString(StringTable.Get(-2033469974), resourceCulture);
    }
    
    internal static string GetText048() {
        return GetResourceManager().GetString(StringTable.Get(-2033469991), resourceCulture);
    }
    
    internal static string GetText049() {
        return GetResourceManager().GetString(StringTable.Get(-2033470009), resourceCulture);
    }
    
    internal static string GetText050() {
        return GetResourceManager().GetString(StringTable.Get(-2033469903), resourceCulture);
    }
    
    internal static string GetText051() {
        return GetResourceManager().GetString(StringTable.Get(-2033469922), resourceCulture);
    }
    
    internal static string GetText052() {
        return GetResourceManager().GetString(StringTable.Get(-2033469946), resourceCulture);
    }
    
    internal static string GetText053() {
        return GetResourceManager().GetString(StringTable.Get(-2033469842), resourceCulture);
    }
    
    internal static string GetText054() {
        return GetResourceManager().GetString(StringTable.Get(-2033469860), resourceCulture);
    }
    
    internal static string GetText055() {
        return GetResourceManager().GetString(StringTable.Get(-2033469870), resourceCulture);
    }
    
    internal static string GetText056() {
        return GetResourceManager().GetString(StringTable.Get(-2033469888), resourceCulture);
    }
    
    internal static string GetText057() {
        return GetResourceManager().GetString(StringTable.Get(-2033469779), resourceCulture);
    }
    
    internal static string GetText058() {
        return GetResourceManager().GetString(StringTable.Get(-2033469793), resourceCulture);
    }
    
    internal static string GetText059() {
        return GetResourceManager().GetString(StringTable.Get(-2033469634), resourceCulture);
    }
    
    internal static string GetText060() {
        return GetResourceManager().GetString(StringTable.Get(-2033469657), resourceCulture);
    }
    
    internal static string GetText061() {
        return GetResourceManager().GetString(StringTable.Get(-2033469672), resourceCulture);
    }
    
    internal static string GetText062() {
        return GetResourceManager().GetString(StringTable.Get(-2033469686), resourceCulture);
    }
    
    internal static string GetText063() {
        return GetResourceManager().GetString(StringTable.Get(-2033469573), resourceCulture);
    }
    
    internal static string GetText064() {
        return GetResourceManager().GetString(StringTable.Get(-2033469595), resourceCulture);
    }
    
    internal static string GetText065() {
        return GetResourceManager().GetString(StringTable.Get(-2033469611), resourceCulture);
    }
    
    internal static string GetText066() {
        return GetResourceManager().GetString(StringTable.Get(-2033469507), resourceCulture);
    }
    
    internal static string GetText067() {
        return GetResourceManager().GetString(StringTable.Get(-2033469532), resourceCulture);
    }
    
    internal static string GetText068() {
        return GetResourceManager().GetString(StringTable.Get(-2033469544), resourceCulture);
    }
    
    internal static string GetText069() {
        return GetResourceManager().GetString(StringTable.Get(-2033469553), resourceCulture);
    }
    
    internal static string GetText070() {
        return GetResourceManager().GetString(StringTable.Get(-2033469443), resourceCulture);
    }
    
    internal static string GetText071() {
        return GetResourceManager().GetString(StringTable.Get(-2033469467), resourceCulture);
    }
    
    internal static string GetText072() {
        return GetResourceManager().GetString(StringTable.Get(-2033469491), resourceCulture);
    }
    
    internal static string GetText073() {
        return GetResourceManager().GetString(StringTable.Get(-2033469503), resourceCulture);
    }
    
    internal static string GetText074() {
        return GetResourceManager().GetString(StringTable.Get(-2033471444), resourceCulture);
    }
    
    internal static string GetText075() {
        return GetResourceManager().GetString(StringTable.Get(-2033471454), resourceCulture);
    }
    
    internal static string GetText076() {
        return GetResourceManager().GetString(StringTable.Get(-2033471471), resourceCulture);
    }
    
    internal static string GetText077() {
        return GetResourceManager().GetString(StringTable.Get(-2033471488), resourceCulture);
    }
    
    internal static string GetText078() {
        return GetResourceManager().GetString(StringTable.Get(-2033471375), resourceCulture);
    }
    
    internal static string GetText079() {
        return GetResourceManager().GetString(StringTable.Get(-2033471392), resourceCulture);
    }
    
    internal static string GetText080() {
        return GetResourceManager().GetString(StringTable.Get(-2033471408), resourceCulture);
    }
    
    internal static string GetText081() {
        return GetResourceManager().GetString(StringTable.Get(-2033471419), resourceCulture);
    }
    
    internal static string GetText082() {
        return GetResourceManager().GetString(StringTable.Get(-2033471307), resourceCulture);
    }
    
    internal static string GetText083() {
        return GetResourceManager().GetString(StringTable.Get(-2033471325), resourceCulture);
    }
    
    internal static string GetText084() {
        return GetResourceManager().GetString(StringTable.Get(-2033471351), resourceCulture);
    }
    
    internal static string GetText085() {
        return GetResourceManager().GetString(StringTable.Get(-2033471243), resourceCulture);
    }
    
    internal static string GetText086() {
        return GetResourceManager().GetString(StringTable.Get(-2033471260), resourceCulture);
    }
    
    internal static string GetText087() {
        return GetResourceManager().GetString(StringTable.Get(-2033471269), resourceCulture);
    }
    
    internal static string GetText088() {
        return GetResourceManager().GetString(StringTable.Get(-2033471287), resourceCulture);
    }
    
    internal static string GetText089() {
        return GetResourceManager().GetString(StringTable.Get(-2033471176), resourceCulture);
    }
    
    internal static string GetText090() {
        return GetResourceManager().GetString(StringTable.Get(-2033471205), resourceCulture);
    }
    
    internal static string GetText091() {
        return GetResourceManager().GetString(StringTable.Get(-2033471108), resourceCulture);
    }
    
    internal static string GetText092() {
        return GetResourceManager().GetString(StringTable.Get(-2033471121), resourceCulture);
    }
    
    internal static string GetText093() {
        return GetResourceManager().GetString(StringTable.Get(-2033471162), resourceCulture);
    }
    
    internal static string GetText094() {
        return GetResourceManager().GetString(StringTable.Get(-2033471058), resourceCulture);
    }
    
    internal static string GetText095() {
        return GetResourceManager().GetString(StringTable.Get(-2033471087), resourceCulture);
    }
    
    internal static string GetText096() {
        return GetResourceManager().GetString(StringTable.Get(-2033471103), resourceCulture);
    }
    
    internal static string GetText097() {
        return GetResourceManager().GetString(StringTable.Get(-2033470985), resourceCulture);
    }
    
    internal static string GetText098() {
        return GetResourceManager().GetString(StringTable.Get(-2033471002), resourceCulture);
    }
    
    internal static string GetText099() {
        return GetResourceManager().GetString(StringTable.Get(-2033471018), resourceCulture);
    }
    
    internal static string GetText100() {
        return GetResourceManager().GetString(StringTable.Get(-2033470921), resourceCulture);
    }
    
    internal static string GetText101() {
        return GetResourceManager().GetString(StringTable.Get(-2033470933), resourceCulture);
    }
    
    internal static string GetText102() {
        return GetResourceManager().GetString(StringTable.Get(-2033470954), resourceCulture);
    }
    
    internal static string GetText103() {
        return GetResourceManager().GetString(StringTable.Get(-2033470976), resourceCulture);
    }
    
    internal static string GetText104() {
        return GetResourceManager().GetString(StringTable.Get(-2033470872), resourceCulture);
    }
    
    internal static string GetText105() {
        return GetResourceManager().GetString(StringTable.Get(-2033470890), resourceCulture);
    }
    
    internal static string GetText106() {
        return GetResourceManager().GetString(StringTable.Get(-2033470910), resourceCulture);
    }
    
    internal static string GetText107() {
        return GetResourceManager().GetString(StringTable.Get(-2033470801), resourceCulture);
    }
    
    internal static string GetText108() {
        return GetResourceManager().GetString(StringTable.Get(-2033470824), resourceCulture);
    }
    
    internal static string GetText109() {
        return GetResourceManager().GetString(StringTable.Get(-2033470833), resourceCulture);
    }
    
    internal static string GetText110() {
        return GetResourceManager().GetString(StringTable.Get(-2033470848), resourceCulture);
    }
    
    internal static string GetText111() {
        return GetResourceManager().GetString(StringTable.Get(-2033470729), resourceCulture);
    }
    
    internal static string GetText112() {
        return GetResourceManager().GetString(StringTable.Get(-2033470746), resourceCulture);
    }
    
    internal static string GetText113() {
        return GetResourceManager().GetString(StringTable.Get(-2033470712), resourceCulture);
    }
    
    internal static string GetText114() {
        return GetResourceManager().GetString(StringTable.Get(-2033470600), resourceCulture);
    }
    
    internal static string GetText115() {
        return GetResourceManager().GetString(StringTable.Get(-2033470616), resourceCulture);
    }
    
    internal static string GetText116() {
        return GetResourceManager().GetString(StringTable.Get(-2033470626), resourceCulture);
    }
    
    internal static string GetText117() {
        return GetResourceManager().GetString(StringTable.Get(-2033470529), resourceCulture);
    }
    
    internal static string GetText118() {
        return GetResourceManager().GetString(StringTable.Get(-2033470548), resourceCulture);
    }
    
    internal static string GetText119() {
        return GetResourceManager().GetString(StringTable.Get(-2033470561), resourceCulture);
    }
    
    internal static string GetText120() {
        return GetResourceManager().GetString(StringTable.Get(-2033470583), resourceCulture);
    }
    
    internal static string GetText121() {
        return GetResourceManager().GetString(StringTable.Get(-2033470474), resourceCulture);
    }
    
    internal static string GetText122() {
        return GetResourceManager().GetString(StringTable.Get(-2033470493), resourceCulture);
    }
    
    internal static string GetText123() {
        return GetResourceManager().GetString(StringTable.Get(-2033470510), resourceCulture);
    }
    
    internal static string GetText124() {
        return GetResourceManager().GetString(StringTable.Get(-2033470525), resourceCulture);
    }
    
    internal static string GetText125() {
        return GetResourceManager().GetString(StringTable.Get(-2033472471), resourceCulture);
    }
    
    internal static string GetText126() {
        return GetResourceManager().GetString(StringTable.Get(-2033472486), resourceCulture);
    }
    
    internal static string GetText127() {
        return GetResourceManager().GetString(StringTable.Get(-2033472498), resourceCulture);
    }
    
    internal static string GetText128() {
        return GetResourceManager().GetString(StringTable.Get(-2033472511), resourceCulture);
    }
    
    internal static string GetText129() {
        return GetResourceManager().GetString(StringTable.Get(-2033472400), resourceCulture);
    }
    
    internal static string GetText130() {
        return GetResourceManager().GetString(StringTable.Get(-2033472409), resourceCulture);
    }
    
    internal static string GetText131() {
        return GetResourceManager().GetString(StringTable.Get(-2033472429), resourceCulture);
    }
    
    internal static string GetText132() {
        return GetResourceManager().GetString(StringTable.Get(-2033472329), resourceCulture);
    }
    
    internal static string GetText133() {
        return GetResourceManager().GetString(StringTable.Get(-2033472338), resourceCulture);
    }
    
    internal static string GetText134() {
        return GetResourceManager().GetString(StringTable.Get(-2033472359), resourceCulture);
    }
    
    internal static string GetText135() {
        return GetResourceManager().GetString(StringTable.Get(-2033472377), resourceCulture);
    }
    
    internal static string GetText136() {
        return GetResourceManager().GetString(StringTable.Get(-2033472270), resourceCulture);
    }
    
    internal static string GetText137() {
        return GetResourceManager().GetString(StringTable.Get(-2033472292), resourceCulture);
    }
    
    internal static string GetText138() {
        return GetResourceManager().GetString(StringTable.Get(-2033472307), resourceCulture);
    }
    
    internal static string GetText139() {
        return GetResourceManager().GetString(StringTable.Get(-2033472211), resourceCulture);
    }
    
    internal static string GetText140() {
        return GetResourceManager().GetString(StringTable.Get(-2033472231), resourceCulture);
    }
    
    internal static string GetText141() {
        return GetResourceManager().GetString(StringTable.Get(-2033472249), resourceCulture);
    }
    
    internal static string GetText142() {
        return GetResourceManager().GetString(StringTable.Get(-2033472143), resourceCulture);
    }
    
    internal static string GetText143() {
        return GetResourceManager().GetString(StringTable.Get(-2033472170), resourceCulture);
    }
    
    internal static string GetText144() {
        return GetResourceManager().GetString(StringTable.Get(-2033472181), resourceCulture);
    }
    
    internal static string GetText145() {
        return GetResourceManager().GetString(StringTable.Get(-2033472190), resourceCulture);
    }
    
    internal static string GetText146() {
        return GetResourceManager().GetString(StringTable.Get(-2033472078), resourceCulture);
    }
    
    internal static string GetText147() {
        return GetResourceManager().GetString(StringTable.Get(-2033472104), resourceCulture);
    }
    
    internal static string GetText148() {
        return GetResourceManager().GetString(StringTable.Get(-2033472119), resourceCulture);
    }
    
    internal static string GetText149() {
        return GetResourceManager().GetString(StringTable.Get(-2033472036), resourceCulture);
    }
    
    internal static string GetText150() {
        return GetResourceManager().GetString(StringTable.Get(-2033472059), resourceCulture);
    }
    
    internal static string GetText151() {
        return GetResourceManager().GetString(StringTable.Get(-2033471943), resourceCulture);
    }
    
    internal static string GetText152() {
        return GetResourceManager().GetString(StringTable.Get(-2033472000), resourceCulture);
    }
    
    internal static string GetText153() {
        return GetResourceManager().GetString(StringTable.Get(-2033471828), resourceCulture);
    }
    
    internal static string GetText154() {
        return GetResourceManager().GetString(StringTable.Get(-2033471859), resourceCulture);
    }
    
    internal static string GetText155() {
        return GetResourceManager().GetString(StringTable.Get(-2033471758), resourceCulture);
    }
    
    internal static string GetText156() {
        return GetResourceManager().GetString(StringTable.Get(-2033471781), resourceCulture);
    }
    
    internal static string GetText157() {
        return GetResourceManager().GetString(StringTable.Get(-2033471802), resourceCulture);
    }
    
    internal static string GetText158() {
        return GetResourceManager().GetString(StringTable.Get(-2033473560), resourceCulture);
    }
    
    internal static string GetText159() {
        return GetResourceManager().GetString(StringTable.Get(-2033471690), resourceCulture);
    }
    
    internal static string GetText160() {
        return GetResourceManager().GetString(StringTable.Get(-2033471727), resourceCulture);
    }
    
    internal static string GetText161() {
        return GetResourceManager().GetString(StringTable.Get(-2033471621), resourceCulture);
    }
    
    internal static string GetText162() {
        return GetResourceManager().GetString(StringTable.Get(-2033471646), resourceCulture);
    }
    
    internal static string GetText163() {
        return GetResourceManager().GetString(StringTable.Get(-2033471663), resourceCulture);
    }
    
    internal static string GetText164() {
        return GetResourceManager().GetString(StringTable.Get(-2033471560), resourceCulture);
    }
    
    internal static string GetText165() {
        return GetResourceManager().GetString(StringTable.Get(-2033471578), resourceCulture);
    }
    
    internal static string GetText166() {
        return GetResourceManager().GetString(StringTable.Get(-2033471599), resourceCulture);
    }
    
    internal static string GetText167() {
        return GetResourceManager().GetString(StringTable.Get(-2033471610), resourceCulture);
    }
    
    internal static string GetText168() {
        return GetResourceManager().GetString(StringTable.Get(-2033471510), resourceCulture);
    }
    
    internal static string GetText169() {
        return GetResourceManager().GetString(StringTable.Get(-2033471547), resourceCulture);
    }
    
    internal static string GetText170() {
        return GetResourceManager().GetString(StringTable.Get(-2033473497), resourceCulture);
    }
    
    internal static string GetText171() {
        return GetResourceManager().GetString(StringTable.Get(-2033473409), resourceCulture);
    }
    
    internal static string GetText172() {
        return GetResourceManager().GetString(StringTable.Get(-2033473427), resourceCulture);
    }
    
    internal static string GetText173() {
        return GetResourceManager().GetString(StringTable.Get(-2033473441), resourceCulture);
    }
    
    internal static string GetText174() {
        return GetResourceManager().GetString(StringTable.Get(-2033473454), resourceCulture);
    }
    
    internal static string GetText175() {
        return GetResourceManager().GetString(StringTable.Get(-2033473345), resourceCulture);
    }
    
    internal static string GetText176() {
        return GetResourceManager().GetString(StringTable.Get(-2033473378), resourceCulture);
    }
    
    internal static string GetText177() {
        return GetResourceManager().GetString(StringTable.Get(-2033473407), resourceCulture);
    }
    
    internal static string GetText178() {
        return GetResourceManager().GetString(StringTable.Get(-2033473297), resourceCulture);
    }
    
    internal static string GetText179() {
        return GetResourceManager().GetString(StringTable.Get(-2033473318), resourceCulture);
    }
    
    internal static string GetText180() {
        return GetResourceManager().GetString(StringTable.Get(-2033473338), resourceCulture);
    }
    
    internal static string GetText181() {
        return GetResourceManager().GetString(StringTable.Get(-2033473231), resourceCulture);
    }
    
    internal static string GetText182() {
        return GetResourceManager().GetString(StringTable.Get(-2033473238), resourceCulture);
    }
    
    internal static string GetText183() {
        return GetResourceManager().GetString(StringTable.Get(-2033473250), resourceCulture);
    }
    
    internal static string GetText184() {
        return GetResourceManager().GetString(StringTable.Get(-2033473267), resourceCulture);
    }
    
    internal static string GetText185() {
        return GetResourceManager().GetString(StringTable.Get(-2033473279), resourceCulture);
    }
    
    internal static string GetText186() {
        return GetResourceManager().GetString(StringTable.Get(-2033473175), resourceCulture);
    }
    
    internal static string GetText187() {
        return GetResourceManager().GetString(StringTable.Get(-2033473202), resourceCulture);
    }
    
    internal static string GetText188() {
        return GetResourceManager().GetString(StringTable.Get(-2033473111), resourceCulture);
    }
    
    internal static string GetText189() {
        return GetResourceManager().GetString(StringTable.Get(-2033473140), resourceCulture);
    }
    
    internal static string GetText190() {
        return GetResourceManager().GetString(StringTable.Get(-2033473027), resourceCulture);
    }
    
    internal static string GetText191() {
        return GetResourceManager().GetString(StringTable.Get(-2033473041), resourceCulture);
    }
    
    internal static string GetText192() {
        return GetResourceManager().GetString(StringTable.Get(-2033473059), resourceCulture);
    }
    
    internal static string GetText193() {
        return GetResourceManager().GetString(StringTable.Get(-2033472970), resourceCulture);
    }
    
    internal static string GetText194() {
        return GetResourceManager().GetString(StringTable.Get(-2033472993), resourceCulture);
    }
    
    internal static string GetText195() {
        return GetResourceManager().GetString(StringTable.Get(-2033472898), resourceCulture);
    }
    
    internal static string GetText196() {
        return GetResourceManager().GetString(StringTable.Get(-2033472910), resourceCulture);
    }
    
    internal static string GetText197() {
        return GetResourceManager().GetString(StringTable.Get(-2033472934), resourceCulture);
    }
    
    internal static string GetText198() {
        return GetResourceManager().GetString(StringTable.Get(-2033472836), resourceCulture);
    }
    
    internal static string GetText199() {
        return GetResourceManager().GetString(StringTable.Get(-2033472856), resourceCulture);
    }
    
    internal static string GetText200() {
        return GetResourceManager().GetString(StringTable.Get(-2033472886), resourceCulture);
    }
    
    internal static string GetText201() {
        return GetResourceManager().GetString(StringTable.Get(-2033472790), resourceCulture);
    }
    
    internal static string GetText202() {
        return GetResourceManager().GetString(StringTable.Get(-2033472823), resourceCulture);
    }
    
    internal static string GetText203() {
        return GetResourceManager().GetString(StringTable.Get(-2033472709), resourceCulture);
    }
    
    internal static string GetText204() {
        return GetResourceManager().GetString(StringTable.Get(-2033472733), resourceCulture);
    }
    
    internal static string GetText205() {
        return GetResourceManager().GetString(StringTable.Get(-2033472760), resourceCulture);
    }
    
    internal static string GetText206() {
        return GetResourceManager().GetString(StringTable.Get(-2033472651), resourceCulture);
    }
    
    internal static string GetText207() {
        return GetResourceManager().GetString(StringTable.Get(-2033472658), resourceCulture);
    }
    
    internal static string GetText208() {
        return GetResourceManager().GetString(StringTable.Get(-2033472603), resourceCulture);
    }
    
    internal static string GetText209() {
        return GetResourceManager().GetString(StringTable.Get(-2033472534), resourceCulture);
    }
    
    internal static string GetText210() {
        return GetResourceManager().GetString(StringTable.Get(-2033474519), resourceCulture);
    }
    
    internal static string GetText211() {
        return GetResourceManager().GetString(StringTable.Get(-2033474555), resourceCulture);
    }
    
    internal static string GetText212() {
        return GetResourceManager().GetString(StringTable.Get(-2033473574), resourceCulture);
    }
    
    internal static string GetText213() {
        return GetResourceManager().GetString(StringTable.Get(-2033475529), resourceCulture);
    }
    
    internal static string GetText214() {
        return GetResourceManager().GetString(StringTable.Get(-2033474369), resourceCulture);
    }
    
    internal static string GetText215() {
        return GetResourceManager().GetString(StringTable.Get(-2033474390), resourceCulture);
    }
    
    internal static string GetText216() {
        return GetResourceManager().GetString(StringTable.Get(-2033474402), resourceCulture);
    }
    
    internal static string GetText217() {
        return GetResourceManager().GetString(StringTable.Get(-2033474416), resourceCulture);
    }
    
    internal static string GetText218() {
        return GetResourceManager().GetString(StringTable.Get(-2033474428), resourceCulture);
    }
    
    internal static string GetText219() {
        return GetResourceManager().GetString(StringTable.Get(-2033474325), resourceCulture);
    }
    
    internal static string GetText220() {
        return GetResourceManager().GetString(StringTable.Get(-2033474350), resourceCulture);
    }
    
    internal static string GetText221() {
        return GetResourceManager().GetString(StringTable.Get(-2033474251), resourceCulture);
    }
    
    internal static string GetText222() {
        return GetResourceManager().GetString(StringTable.Get(-2033474290), resourceCulture);
    }
    
    internal static string GetText223() {
        return GetResourceManager().GetString(StringTable.Get(-2033474206), resourceCulture);
    }
    
    internal static string GetText224() {
        return GetResourceManager().GetString(StringTable.Get(-2033474221), resourceCulture);
    }
    
    internal static string GetText225() {
        return GetResourceManager().GetString(StringTable.Get(-2033474123), resourceCulture);
    }
    
    internal static string GetText226() {
        return GetResourceManager().GetString(StringTable.Get(-2033474158), resourceCulture);
    }
    
    internal static string GetText227() {
        return GetResourceManager().GetString(StringTable.Get(-2033474173), resourceCulture);
    }
    
    internal static string GetText228() {
        return GetResourceManager().GetString(StringTable.Get(-2033474059), resourceCulture);
    }
    
    internal static string GetText229() {
        return GetResourceManager().GetString(StringTable.Get(-2033474088), resourceCulture);
    }
    
    internal static string GetText230() {
        return GetResourceManager().GetString(StringTable.Get(-2033474042), resourceCulture);
    }
    
    internal static string GetText231() {
        return GetResourceManager().GetString(StringTable.Get(-2033473857), resourceCulture);
    }
    
    internal static string GetText232() {
        return GetResourceManager().GetString(StringTable.Get(-2033473821), resourceCulture);
    }
    
    internal static string GetText233() {
        return GetResourceManager().GetString(StringTable.Get(-2033473848), resourceCulture);
    }
    
    internal static string GetText234() {
        return GetResourceManager().GetString(StringTable.Get(-2033473747), resourceCulture);
    }
    
    internal static string GetText235() {
        return GetResourceManager().GetString(StringTable.Get(-2033473676), resourceCulture);
    }
    
    internal static string GetText236() {
        return GetResourceManager().GetString(StringTable.Get(-2033473708), resourceCulture);
    }
    
    internal static string GetText237() {
        return GetResourceManager().GetString(StringTable.Get(-2033473607), resourceCulture);
    }
    
    internal static string GetText238() {
        return GetResourceManager().GetString(StringTable.Get(-2033473634), resourceCulture);
    }
}
