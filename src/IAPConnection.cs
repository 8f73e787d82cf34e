/*
 * Gives game code one buy method per item, and on this path each Buy call goes to the
 * IABConnection component's instance. It is a lazily created singleton reached through
 * GetInstance. Its Buy methods need IABConnection.Start to have run first; otherwise GetInstance
 * there returns null and the call throws a NullReferenceException. The native functions declared
 * below supply link strings through GetFURL and GetFSourceApp.
 */
using System.Runtime.InteropServices;

public class IAPConnection 
{
	private const int IAP_CONNECTION_TIME_OUT	= 60;
	private bool _purchasing = false;


    /// <summary>
    /// The "__Internal" library name binds these functions to native code linked statically into
    /// the player build; calling one on a build without that symbol throws at run time.
    /// </summary>
    [DllImport("__Internal")]
    private static extern bool CanPurchase();

    [DllImport("__Internal")]
    private static extern void Buy140C();

    [DllImport("__Internal")]
    private static extern void Buy760C();

    [DllImport("__Internal")]
    private static extern void Buy1720C();

    [DllImport("__Internal")]
    private static extern void Buy4600C();

    [DllImport("__Internal")]
    private static extern void Buy9600C();

    [DllImport("__Internal")]
    private static extern void BuyLifePack();

    [DllImport("__Internal")]
    private static extern void BuyRemoveAD();

    [DllImport("__Internal")]
    private static extern void RestorePurchase();

    [DllImport("__Internal")]
    private static extern string GetFacebookURL();

    [DllImport("__Internal")]
    private static extern string GetFacebookSourceApp();
	
	// static instance
	private static IAPConnection _instance;
	
	
	private IAPConnection()
	{
		
	}
	
	public static IAPConnection GetInstance() {
		if (_instance == null) {
			_instance = new IAPConnection();
		}
		
		return _instance;
	}

    public string GetFURL()
    {
        return GetFacebookURL();
    }

    public string GetFSourceApp()
    {
        return GetFacebookSourceApp();
    }

    public void ReadProductInfo()
    {
	}
	
	public bool NetworkActive()
	{
		return true;
	}
	
	public void Buy140Corns()
	{
        IABConnection.GetInstance().Buy140Corns();	
	}
	
	public void Buy760Corns()
	{		
		IABConnection.GetInstance().Buy760Corns();		
	}

	public void Buy1720Corns()
	{		
		IABConnection.GetInstance().Buy1720Corns();		
	}
	
	public void Buy4600Corns()
	{		
		IABConnection.GetInstance().Buy4600Corns();		
	}

	public void Buy9600Corns()
	{		
		IABConnection.GetInstance().Buy9600Corns();		
	}
	
	public void BuyExternalLifePack()
	{
		IABConnection.GetInstance().BuyExternalLifePack();
	}
	
	public void BuyDisableAD()
	{
		IABConnection.GetInstance().BuyDisableAD();
	}
	
	
	public void RestorePurchaseEx()
	{			
	}

	/// <summary>
	/// Only stores the flag; callers set and clear it, and nothing else in this class reads it.
	/// </summary>
	public bool Purchasing{
		get { return _purchasing; } 
		set { _purchasing = value; }
	}
}
