/*
 * Client proxy for a SOAP licensing web service. Each context-based method first points the proxy
 * at the address from ProductContext.azao() and builds a Hashtable of named arguments. It then
 * generates a fresh Triple DES key and IV and uses CryptoHelper.alyn twice: once to turn the table
 * into argument bytes with that algorithm, and once, with context.blgi(), to produce the session
 * key string. The result is passed to one of the Invoke wrappers at the bottom of the class. Calls
 * that change server state also send a signature from context.azan over the exact argument bytes
 * sent. Replies are read back with the same per-call algorithm instance, and the four RSA-key
 * methods never set the address themselves, so it must be set beforehand.
 */
using System;
using System.Collections;
using System.Globalization;
using System.IO;
using System.Security.Cryptography;
using System.Web.Services;
using System.Web.Services.Protocols;
using System.Xml;

#pragma warning disable 1591

/// <summary>
/// The binding name and namespace here, together with the SOAP action and namespaces on each
/// wrapper method, define the messages this proxy sends, so changing them changes the wire contract
/// with the server.
/// </summary>
[System.Web.Services.WebServiceBindingAttribute(Name="AuthenticationServiceSoap", Namespace="http://infralution.com/webservices")]
internal sealed class AuthenticationService : System.Web.Services.Protocols.SoapHttpClientProtocol {
    /// <summary>
    /// Routes requests through the machine's system web proxy using the current user's default
    /// credentials, so an authenticating proxy configured on the machine is honoured.
    /// </summary>
    public AuthenticationService() {
        // Any exception while obtaining or configuring the proxy is ignored and construction
        // continues with whatever Proxy holds at that moment, so creating the client does not fail
        // because of proxy settings.
        try {
            this.Proxy = System.Net.WebRequest.GetSystemWebProxy();
            if ((this.Proxy != null)) {
                this.Proxy.Credentials = System.Net.CredentialCache.DefaultCredentials;
            }
        }
        catch (Exception) {
        }
       
        // Lets the endpoint answer with an HTTP redirect and have the call follow it instead of
        // failing on the redirect status.
        this.AllowAutoRedirect = true;
    }
    
    public string GetServiceUrl() {
        // Returns the endpoint last assigned, either through SetServiceUrl or directly on Url.
        return this.Url;
    }
    
    /// <summary>
    /// Acts only when the address differs from the current Url, so the repeated calls made by every
    /// context-based method with the same address cost nothing; an address that new Uri cannot
    /// parse makes this throw.
    /// </summary>
    public void SetServiceUrl(string v) {
        if ((this.Url!=v)) {
            this.Url = v;
            // Turns off the Expect: 100-continue handshake so each POST sends its body immediately
            // instead of waiting for an interim reply; the setting lives on the shared service
            // point and so applies to every request to that host in the process.
            var sp = System.Net.ServicePointManager.FindServicePoint(new Uri(v));
            sp.Expect100Continue = false;
        }
    }

    /// <summary>
    /// Sends computerId, licenseKey and optional authenticationData to the Authenticate operation
    /// and returns the reply as a string, or null when the server sends back no bytes; two reserved
    /// reply values are turned into exceptions instead of being returned.
    /// </summary>
    public string AuthenticateSession(ProductContext context, string computerId, string licenseKey, string authenticationData) {
        // Every context-based method does this first, so one proxy instance can serve several
        // contexts in turn without stale addresses.
        SetServiceUrl(context.azao());
        // A new key and IV for each call means no two requests share key material; this same
        // instance is needed again below to read the reply, so it must not be replaced between
        // request and response.
        TripleDESCryptoServiceProvider algorithm = new TripleDESCryptoServiceProvider();
        algorithm.GenerateKey();
        algorithm.GenerateIV();
        Hashtable args = new Hashtable();
        args[StringTable4.airm(-661709100)] = computerId;
        args[StringTable4.airm(-661709083)] = licenseKey;
        // When authenticationData is null the entry is left out of the table altogether rather
        // than stored as a null value, so the server receives only the two required entries.
        if (authenticationData != null) {
            args[StringTable4.airm(-662448844)] = authenticationData;
        }
        // CryptoHelper.alyn is overloaded: with the algorithm and the table it yields the argument
        // bytes, and with context.blgi() and the algorithm it yields the session key string that
        // carries the per-call key to the server.
        byte[] encryptedArgs = CryptoHelper.alyn(algorithm, args);
        string sessionKey = CryptoHelper.alyn(context.blgi(), algorithm);
        // context.aelc() fills the productName parameter of the SOAP operation.
        byte[] response = Authenticate(context.aelc(), sessionKey, encryptedArgs);
        string result = null;
        // A null response skips both checks and null is returned to the caller.
        if (response != null) {
            result = CryptoHelper.bjgl(algorithm, response);
            // The reply is compared by value with the reserved strings; any other reply is
            // returned unchanged.
            if (result == StringTable4.airm(-661709171)) {
                throw new AuthenticationFailedException();
            }
            if (result == StringTable4.airm(-661709140)) {
                throw new DocumentAccessException();
            }
        }
        return result;
    }

    /// <summary>
    /// Asks the server to release the authentication held for computerId; a false answer becomes
    /// CancelledException, so a normal return means the server answered true.
    /// </summary>
    public void DeauthenticateSession(ProductContext context, string computerId, string authenticationKey) {
        SetServiceUrl(context.azao());
        TripleDESCryptoServiceProvider algorithm = new TripleDESCryptoServiceProvider();
        algorithm.GenerateKey();
        algorithm.GenerateIV();
        Hashtable args = new Hashtable();
        args[StringTable4.airm(-661709100)] = computerId;
        // The authenticationKey goes under its own table key, distinct from the key used for
        // licenseKey in the other methods.
        args[StringTable4.airm(-662448924)] = authenticationKey;
        byte[] encryptedArgs = CryptoHelper.alyn(algorithm, args);
        string sessionKey = CryptoHelper.alyn(context.blgi(), algorithm);
        if (!Deauthenticate(context.aelc(), sessionKey, encryptedArgs)) {
            throw new CancelledException();
        }
    }

    /// <summary>
    /// Sends only licenseKey and returns the reply read back with the per-call algorithm, or null
    /// when the server returns nothing; unlike AuthenticateSession, no reply value is treated as an
    /// error.
    /// </summary>
    public string FetchProductInfo(ProductContext context, string licenseKey) {
        SetServiceUrl(context.azao());
        TripleDESCryptoServiceProvider algorithm = new TripleDESCryptoServiceProvider();
        algorithm.GenerateKey();
        algorithm.GenerateIV();
        Hashtable args = new Hashtable();
        args[StringTable4.airm(-661709083)] = licenseKey;
        string sessionKey = CryptoHelper.alyn(context.blgi(), algorithm);
        byte[] encryptedArgs = CryptoHelper.alyn(algorithm, args);
        byte[] response = GetProductInfo(context.aelc(), sessionKey, encryptedArgs);
        if (response == null) {
            return null;
        }
        // The same algorithm instance generated above must be used here, because the reply is read
        // with the key and IV created for this call.
        return CryptoHelper.bjgl(algorithm, response);
    }

    /// <summary>
    /// Same request and reply shape as FetchProductInfo, but sent to the GetAuthenticationData
    /// operation.
    /// </summary>
    public string FetchAuthenticationData(ProductContext context, string licenseKey) {
        SetServiceUrl(context.azao());
        TripleDESCryptoServiceProvider algorithm = new TripleDESCryptoServiceProvider();
        algorithm.GenerateKey();
        algorithm.GenerateIV();
        Hashtable args = new Hashtable();
        args[StringTable4.airm(-661709083)] = licenseKey;
        string sessionKey = CryptoHelper.alyn(context.blgi(), algorithm);
        byte[] encryptedArgs = CryptoHelper.alyn(algorithm, args);
        byte[] response = GetAuthenticationData(context.aelc(), sessionKey, encryptedArgs);
        if (response == null) {
            return null;
        }
        return CryptoHelper.bjgl(algorithm, response);
    }

    /// <summary>
    /// Returns the server's boolean directly; the per-call algorithm is used only to build the
    /// request, since no bytes come back to read.
    /// </summary>
    public bool CheckAuthentication(ProductContext context, string authenticationKey, string computerId) {
        SetServiceUrl(context.azao());
        TripleDESCryptoServiceProvider algorithm = new TripleDESCryptoServiceProvider();
        algorithm.GenerateKey();
        algorithm.GenerateIV();
        Hashtable args = new Hashtable();
        args[StringTable4.airm(-662448924)] = authenticationKey;
        args[StringTable4.airm(-661709100)] = computerId;
        byte[] encryptedArgs = CryptoHelper.alyn(algorithm, args);
        string sessionKey = CryptoHelper.alyn(context.blgi(), algorithm);
        return IsAuthenticated(context.aelc(), sessionKey, encryptedArgs);
    }

    /// <summary>
    /// Same request and reply handling as AuthenticateSession, but names the existing
    /// authentication by authenticationKey and adds a renew flag alongside the optional
    /// authenticationData.
    /// </summary>
    public string ReauthenticateSession(ProductContext context, string computerId, string authenticationKey, string authenticationData, bool renew) {
        SetServiceUrl(context.azao());
        TripleDESCryptoServiceProvider algorithm = new TripleDESCryptoServiceProvider();
        algorithm.GenerateKey();
        algorithm.GenerateIV();
        Hashtable args = new Hashtable();
        args[StringTable4.airm(-661709100)] = computerId;
        args[StringTable4.airm(-662448924)] = authenticationKey;
        if (authenticationData != null) {
            args[StringTable4.airm(-662448844)] = authenticationData;
        }
        // The flag travels as the text True or False, like every other value in the table, which
        // holds only strings.
        args[StringTable4.airm(-661709129)] = renew.ToString(CultureInfo.InvariantCulture);
        byte[] encryptedArgs = CryptoHelper.alyn(algorithm, args);
        string sessionKey = CryptoHelper.alyn(context.blgi(), algorithm);
        byte[] response = Reauthenticate(context.aelc(), sessionKey, encryptedArgs);
        string result = null;
        if (response != null) {
            result = CryptoHelper.bjgl(algorithm, response);
            if (result == StringTable4.airm(-661709171)) {
                throw new AuthenticationFailedException();
            }
            if (result == StringTable4.airm(-661709140)) {
                throw new DocumentAccessException();
            }
        }
        return result;
    }

    /// <summary>
    /// Sends only licenseKey and returns the server's integer count as-is, with nothing read back
    /// through the algorithm.
    /// </summary>
    public int GetRemainingAuthentications(ProductContext context, string licenseKey) {
        SetServiceUrl(context.azao());
        TripleDESCryptoServiceProvider algorithm = new TripleDESCryptoServiceProvider();
        algorithm.GenerateKey();
        algorithm.GenerateIV();
        Hashtable args = new Hashtable();
        args[StringTable4.airm(-661709083)] = licenseKey;
        byte[] encryptedArgs = CryptoHelper.alyn(algorithm, args);
        string sessionKey = CryptoHelper.alyn(context.blgi(), algorithm);
        return RemainingAuthentications(context.aelc(), sessionKey, encryptedArgs);
    }

    /// <summary>
    /// Each of the three optional limits is added only when it has a value; for example, calling
    /// with (5, null, null) sends just the licence key and the authentication limit, leaving the
    /// other two entries absent.
    /// </summary>
    public void ApplyAuthenticationLimits(ProductContext context, string licenseKey, int? authenticationLimit, int? deauthenticationLimit, DateTime? expiryDate) {
        SetServiceUrl(context.azao());
        TripleDESCryptoServiceProvider algorithm = new TripleDESCryptoServiceProvider();
        algorithm.GenerateKey();
        algorithm.GenerateIV();
        Hashtable args = new Hashtable();
        args[StringTable4.airm(-661709083)] = licenseKey;
        if (authenticationLimit.HasValue) {
            args[StringTable4.airm(-661708961)] = authenticationLimit.Value.ToString();
        }
        if (deauthenticationLimit.HasValue) {
            args[StringTable4.airm(-661708954)] = deauthenticationLimit.Value.ToString();
        }
        if (expiryDate.HasValue) {
            // The expiry date is formatted with a format string from StringTable4, the same one
            // FetchAuthenticationRecords uses for its since date.
            args[StringTable4.airm(-661709053)] = expiryDate.Value.ToString(StringTable4.airm(-662217228));
        }
        string sessionKey = CryptoHelper.alyn(context.blgi(), algorithm);
        byte[] encryptedArgs = CryptoHelper.alyn(algorithm, args);
        // The signature covers the exact argument bytes being sent, so it must be computed after
        // they are built, and encryptedArgs must not change between signing and the call; this and
        // the other state-changing methods send it, while the methods above do not.
        byte[] signature = context.azan(encryptedArgs);
        // The operation returns nothing; a SOAP fault from the server surfaces as an exception
        // raised by Invoke.
        SetAuthenticationLimits(context.aelc(), sessionKey, encryptedArgs, signature);
    }

    /// <summary>
    /// Same signed request as ApplyAuthenticationLimits with only the expiry entry; a null
    /// expiryDate sends just the licence key.
    /// </summary>
    public void ApplyExpiryDate(ProductContext context, string licenseKey, DateTime? expiryDate) {
        SetServiceUrl(context.azao());
        TripleDESCryptoServiceProvider algorithm = new TripleDESCryptoServiceProvider();
        algorithm.GenerateKey();
        algorithm.GenerateIV();
        Hashtable args = new Hashtable();
        args[StringTable4.airm(-661709083)] = licenseKey;
        if (expiryDate.HasValue) {
            args[StringTable4.airm(-661709053)] = expiryDate.Value.ToString(StringTable4.airm(-662217228));
        }
        string sessionKey = CryptoHelper.alyn(context.blgi(), algorithm);
        byte[] encryptedArgs = CryptoHelper.alyn(algorithm, args);
        byte[] signature = context.azan(encryptedArgs);
        SetExpiryDate(context.aelc(), sessionKey, encryptedArgs, signature);
    }

    /// <summary>
    /// Signed request naming one computer under a licence; computerId.ToString() throws
    /// NullReferenceException for a null computerId, so this method fails before any request is
    /// sent.
    /// </summary>
    public void DeactivateSession(ProductContext context, string licenseKey, string computerId) {
        SetServiceUrl(context.azao());
        TripleDESCryptoServiceProvider algorithm = new TripleDESCryptoServiceProvider();
        algorithm.GenerateKey();
        algorithm.GenerateIV();
        Hashtable args = new Hashtable();
        args[StringTable4.airm(-661709083)] = licenseKey;
        args[StringTable4.airm(-661709100)] = computerId.ToString();
        string sessionKey = CryptoHelper.alyn(context.blgi(), algorithm);
        byte[] encryptedArgs = CryptoHelper.alyn(algorithm, args);
        byte[] signature = context.azan(encryptedArgs);
        DeactivateAuthentication(context.aelc(), sessionKey, encryptedArgs, signature);
    }

    /// <summary>
    /// Signed request carrying only the licence key, sent to the DeactivateLicenseKey operation.
    /// </summary>
    public void DeactivateLicense(ProductContext context, string licenseKey) {
        SetServiceUrl(context.azao());
        TripleDESCryptoServiceProvider algorithm = new TripleDESCryptoServiceProvider();
        algorithm.GenerateKey();
        algorithm.GenerateIV();
        Hashtable args = new Hashtable();
        args[StringTable4.airm(-661709083)] = licenseKey;
        string sessionKey = CryptoHelper.alyn(context.blgi(), algorithm);
        byte[] encryptedArgs = CryptoHelper.alyn(algorithm, args);
        byte[] signature = context.azan(encryptedArgs);
        DeactivateLicenseKey(context.aelc(), sessionKey, encryptedArgs, signature);
    }

    /// <summary>
    /// authenticationData is stored even when null, and under a different table key from the
    /// optional data entry that AuthenticateSession and ReauthenticateSession use.
    /// </summary>
    public void ApplyAuthenticationData(ProductContext context, string licenseKey, string authenticationData) {
        SetServiceUrl(context.azao());
        TripleDESCryptoServiceProvider algorithm = new TripleDESCryptoServiceProvider();
        algorithm.GenerateKey();
        algorithm.GenerateIV();
        Hashtable args = new Hashtable();
        args[StringTable4.airm(-661709083)] = licenseKey;
        args[StringTable4.airm(-661709038)] = authenticationData;
        string sessionKey = CryptoHelper.alyn(context.blgi(), algorithm);
        byte[] encryptedArgs = CryptoHelper.alyn(algorithm, args);
        byte[] signature = context.azan(encryptedArgs);
        SetAuthenticationData(context.aelc(), sessionKey, encryptedArgs, signature);
    }

    /// <summary>
    /// Same arguments as DeactivateSession but sent to DeleteAuthentication; computerId is stored
    /// as given, so a null value goes into the table instead of throwing.
    /// </summary>
    public void RemoveAuthentication(ProductContext context, string licenseKey, string computerId) {
        SetServiceUrl(context.azao());
        TripleDESCryptoServiceProvider algorithm = new TripleDESCryptoServiceProvider();
        algorithm.GenerateKey();
        algorithm.GenerateIV();
        Hashtable args = new Hashtable();
        args[StringTable4.airm(-661709083)] = licenseKey;
        args[StringTable4.airm(-661709100)] = computerId;
        string sessionKey = CryptoHelper.alyn(context.blgi(), algorithm);
        byte[] encryptedArgs = CryptoHelper.alyn(algorithm, args);
        byte[] signature = context.azan(encryptedArgs);
        DeleteAuthentication(context.aelc(), sessionKey, encryptedArgs, signature);
    }

    /// <summary>
    /// Signed request carrying only the licence key, sent to the DeleteLicenseKey operation.
    /// </summary>
    public void RemoveLicense(ProductContext context, string licenseKey) {
        SetServiceUrl(context.azao());
        TripleDESCryptoServiceProvider algorithm = new TripleDESCryptoServiceProvider();
        algorithm.GenerateKey();
        algorithm.GenerateIV();
        Hashtable args = new Hashtable();
        args[StringTable4.airm(-661709083)] = licenseKey;
        string sessionKey = CryptoHelper.alyn(context.blgi(), algorithm);
        byte[] encryptedArgs = CryptoHelper.alyn(algorithm, args);
        byte[] signature = context.azan(encryptedArgs);
        DeleteLicenseKey(context.aelc(), sessionKey, encryptedArgs, signature);
    }

    /// <summary>
    /// Sends CryptoHelper.alyn(localKey, false) as a plain string with no session key or signature,
    /// and turns the server's string reply into an RSA provider through CryptoHelper.bjgb; a null
    /// reply yields null. The endpoint must already have been set, since this method does not set
    /// it.
    /// </summary>
    public RSACryptoServiceProvider ExchangeRsaKey(RSACryptoServiceProvider localKey) {
        string publicKey = CryptoHelper.alyn(localKey, false);
        string response = ExchangeConfigurationKeys(publicKey);
        if (response != null) {
            return CryptoHelper.bjgb(response);
        }
        return null;
    }

    /// <summary>
    /// The caller supplies both the symmetric algorithm and data already processed with it; this
    /// method only wraps the algorithm under serverKey and signs encryptedData with signingKey, so
    /// the algorithm passed must be the one used to produce encryptedData.
    /// </summary>
    public void SendConfiguration(RSACryptoServiceProvider signingKey, RSACryptoServiceProvider serverKey, SymmetricAlgorithm algorithm, byte[] encryptedData) {
        string sessionKey = CryptoHelper.alyn(serverKey, algorithm);
        byte[] signature = CryptoHelper.alyn(signingKey, encryptedData);
        Configure(sessionKey, encryptedData, signature);
    }

    /// <summary>
    /// Builds a signed request holding since, startIndex and maxRecords as text and returns a
    /// reader over the decrypted reply, or null when no bytes come back; the endpoint must already
    /// be set.
    /// </summary>
    public XmlTextReader FetchAuthenticationRecords(RSACryptoServiceProvider signingKey, RSACryptoServiceProvider serverKey, DateTime since, int startIndex, int maxRecords) {
        TripleDESCryptoServiceProvider algorithm = new TripleDESCryptoServiceProvider();
        algorithm.GenerateKey();
        algorithm.GenerateIV();
        Hashtable args = new Hashtable();
        args[StringTable4.airm(-661708999)] = since.ToString(StringTable4.airm(-662217228));
        args[StringTable4.airm(-661708854)] = startIndex.ToString();
        args[StringTable4.airm(-661708840)] = maxRecords.ToString();
        string sessionKey = CryptoHelper.alyn(serverKey, algorithm);
        byte[] encryptedArgs = CryptoHelper.alyn(algorithm, args);
        // Here the signature comes from the caller's signingKey rather than from a ProductContext,
        // and it covers the argument bytes just built.
        byte[] signature = CryptoHelper.alyn(signingKey, encryptedArgs);
        byte[] response = GetAuthenticationRecords(sessionKey, encryptedArgs, signature);
        if (response == null) {
            return null;
        }
        // Decryption is lazy: the CryptoStream decrypts only as the reader pulls bytes, so a
        // corrupt or wrongly keyed reply shows up as an exception during reading rather than here.
        Stream stream = new CryptoStream(new MemoryStream(response), algorithm.CreateDecryptor(), CryptoStreamMode.Read);
        // XmlNodeType.Element makes the reader treat the text as a fragment, so the decrypted
        // content may contain several top-level elements with no single root.
        XmlTextReader reader = new XmlTextReader(stream, XmlNodeType.Element, null);
        // With no resolver set, external DTDs and entities referenced in the reply are not
        // fetched.
        reader.XmlResolver = null;
        // The caller owns the returned reader and the stream chain beneath it, and must close it
        // when done.
        return reader;
    }

    /// <summary>
    /// Same shape as SendConfiguration: the caller's algorithm is wrapped under serverKey,
    /// encryptedData is signed with signingKey, and both are sent unchanged.
    /// </summary>
    public void SendAuthenticationRecords(RSACryptoServiceProvider signingKey, RSACryptoServiceProvider serverKey, SymmetricAlgorithm algorithm, byte[] encryptedData) {
        string sessionKey = CryptoHelper.alyn(serverKey, algorithm);
        byte[] signature = CryptoHelper.alyn(signingKey, encryptedData);
        UploadAuthenticationRecords(sessionKey, encryptedData, signature);
    }

    /// <summary>
    /// Invoke looks the operation up by the string name, which must equal this method's name. In
    /// the Wrapped style each parameter name becomes an element name in the message, so renaming a
    /// parameter changes what the server receives; the base64Binary attributes send byte arrays as
    /// base64 text.
    /// </summary>
    [System.Web.Services.Protocols.SoapDocumentMethodAttribute("http://infralution.com/webservices/Authenticate", RequestNamespace="http://infralution.com/webservices", ResponseNamespace="http://infralution.com/webservices", Use=System.Web.Services.Description.SoapBindingUse.Literal, ParameterStyle=System.Web.Services.Protocols.SoapParameterStyle.Wrapped)]
    [return: System.Xml.Serialization.XmlElementAttribute(DataType="base64Binary")]
    public byte[] Authenticate(string productName, string sessionKey, [System.Xml.Serialization.XmlElementAttribute(DataType="base64Binary")] byte[] encryptedArgs) {
        object[] results = this.Invoke("Authenticate", new object[] {
                    productName,
                    sessionKey,
                    encryptedArgs});
        // results holds the operation's return value at index 0, and the cast must match the
        // declared return type.
        return ((byte[])(results[0]));
    }
    
    /// <summary>
    /// Returns the boolean that DeauthenticateSession turns into CancelledException when it is
    /// false.
    /// </summary>
    [System.Web.Services.Protocols.SoapDocumentMethodAttribute("http://infralution.com/webservices/Deauthenticate", RequestNamespace="http://infralution.com/webservices", ResponseNamespace="http://infralution.com/webservices", Use=System.Web.Services.Description.SoapBindingUse.Literal, ParameterStyle=System.Web.Services.Protocols.SoapParameterStyle.Wrapped)]
    public bool Deauthenticate(string productName, string sessionKey, [System.Xml.Serialization.XmlElementAttribute(DataType="base64Binary")] byte[] encryptedArgs) {
        object[] results = this.Invoke("Deauthenticate", new object[] {
                    productName,
                    sessionKey,
                    encryptedArgs});
        return ((bool)(results[0]));
    }
    
    /// <summary>
    /// Same wrapper shape as Authenticate; its byte reply is read back by FetchProductInfo with the
    /// per-call algorithm.
    /// </summary>
    [System.Web.Services.Protocols.SoapDocumentMethodAttribute("http://infralution.com/webservices/GetProductInfo", RequestNamespace="http://infralution.com/webservices", ResponseNamespace="http://infralution.com/webservices", Use=System.Web.Services.Description.SoapBindingUse.Literal, ParameterStyle=System.Web.Services.Protocols.SoapParameterStyle.Wrapped)]
    [return: System.Xml.Serialization.XmlElementAttribute(DataType="base64Binary")]
    public byte[] GetProductInfo(string productName, string sessionKey, [System.Xml.Serialization.XmlElementAttribute(DataType="base64Binary")] byte[] encryptedArgs) {
        object[] results = this.Invoke("GetProductInfo", new object[] {
                    productName,
                    sessionKey,
                    encryptedArgs});
        return ((byte[])(results[0]));
    }
    
    /// <summary>
    /// Same wrapper shape as Authenticate; its byte reply is read back by FetchAuthenticationData.
    /// </summary>
    [System.Web.Services.Protocols.SoapDocumentMethodAttribute("http://infralution.com/webservices/GetAuthenticationData", RequestNamespace="http://infralution.com/webservices", ResponseNamespace="http://infralution.com/webservices", Use=System.Web.Services.Description.SoapBindingUse.Literal, ParameterStyle=System.Web.Services.Protocols.SoapParameterStyle.Wrapped)]
    [return: System.Xml.Serialization.XmlElementAttribute(DataType="base64Binary")]
    public byte[] GetAuthenticationData(string productName, string sessionKey, [System.Xml.Serialization.XmlElementAttribute(DataType="base64Binary")] byte[] encryptedArgs) {
        object[] results = this.Invoke("GetAuthenticationData", new object[] {
                    productName,
                    sessionKey,
                    encryptedArgs});
        return ((byte[])(results[0]));
    }
    
    /// <summary>
    /// Same wrapper shape as Authenticate; ReauthenticateSession checks its reply against the same
    /// reserved values.
    /// </summary>
    [System.Web.Services.Protocols.SoapDocumentMethodAttribute("http://infralution.com/webservices/Reauthenticate", RequestNamespace="http://infralution.com/webservices", ResponseNamespace="http://infralution.com/webservices", Use=System.Web.Services.Description.SoapBindingUse.Literal, ParameterStyle=System.Web.Services.Protocols.SoapParameterStyle.Wrapped)]
    [return: System.Xml.Serialization.XmlElementAttribute(DataType="base64Binary")]
    public byte[] Reauthenticate(string productName, string sessionKey, [System.Xml.Serialization.XmlElementAttribute(DataType="base64Binary")] byte[] encryptedArgs) {
        object[] results = this.Invoke("Reauthenticate", new object[] {
                    productName,
                    sessionKey,
                    encryptedArgs});
        return ((byte[])(results[0]));
    }
    
    /// <summary>
    /// Returns the server's boolean, which CheckAuthentication passes straight back to its caller.
    /// </summary>
    [System.Web.Services.Protocols.SoapDocumentMethodAttribute("http://infralution.com/webservices/IsAuthenticated", RequestNamespace="http://infralution.com/webservices", ResponseNamespace="http://infralution.com/webservices", Use=System.Web.Services.Description.SoapBindingUse.Literal, ParameterStyle=System.Web.Services.Protocols.SoapParameterStyle.Wrapped)]
    public bool IsAuthenticated(string productName, string sessionKey, [System.Xml.Serialization.XmlElementAttribute(DataType="base64Binary")] byte[] encryptedArgs) {
        object[] results = this.Invoke("IsAuthenticated", new object[] {
                    productName,
                    sessionKey,
                    encryptedArgs});
        return ((bool)(results[0]));
    }
    
    /// <summary>
    /// Returns the server's integer, which GetRemainingAuthentications passes straight back to its
    /// caller.
    /// </summary>
    [System.Web.Services.Protocols.SoapDocumentMethodAttribute("http://infralution.com/webservices/RemainingAuthentications", RequestNamespace="http://infralution.com/webservices", ResponseNamespace="http://infralution.com/webservices", Use=System.Web.Services.Description.SoapBindingUse.Literal, ParameterStyle=System.Web.Services.Protocols.SoapParameterStyle.Wrapped)]
    public int RemainingAuthentications(string productName, string sessionKey, [System.Xml.Serialization.XmlElementAttribute(DataType="base64Binary")] byte[] encryptedArgs) {
        object[] results = this.Invoke("RemainingAuthentications", new object[] {
                    productName,
                    sessionKey,
                    encryptedArgs});
        return ((int)(results[0]));
    }

    /// <summary>
    /// The first of the signed wrappers: four parameters, with the signature last, and no result
    /// read back from Invoke.
    /// </summary>
    [System.Web.Services.Protocols.SoapDocumentMethodAttribute("http://infralution.com/webservices/SetAuthenticationLimits", RequestNamespace="http://infralution.com/webservices", ResponseNamespace="http://infralution.com/webservices", Use=System.Web.Services.Description.SoapBindingUse.Literal, ParameterStyle=System.Web.Services.Protocols.SoapParameterStyle.Wrapped)]
    public void SetAuthenticationLimits(string productName, string sessionKey, [System.Xml.Serialization.XmlElementAttribute(DataType="base64Binary")] byte[] encryptedArgs, [System.Xml.Serialization.XmlElementAttribute(DataType="base64Binary")] byte[] signature) {
        this.Invoke("SetAuthenticationLimits", new object[] {
                    productName,
                    sessionKey,
                    encryptedArgs,
                    signature});
    }
    
    /// <summary>
    /// Signed wrapper used by ApplyExpiryDate; like the other void wrappers, success means Invoke
    /// returned without raising a fault.
    /// </summary>
    [System.Web.Services.Protocols.SoapDocumentMethodAttribute("http://infralution.com/webservices/SetExpiryDate", RequestNamespace="http://infralution.com/webservices", ResponseNamespace="http://infralution.com/webservices", Use=System.Web.Services.Description.SoapBindingUse.Literal, ParameterStyle=System.Web.Services.Protocols.SoapParameterStyle.Wrapped)]
    public void SetExpiryDate(string productName, string sessionKey, [System.Xml.Serialization.XmlElementAttribute(DataType="base64Binary")] byte[] encryptedArgs, [System.Xml.Serialization.XmlElementAttribute(DataType="base64Binary")] byte[] signature) {
        this.Invoke("SetExpiryDate", new object[] {
                    productName,
                    sessionKey,
                    encryptedArgs,
                    signature});
    }
    
    /// <summary>
    /// Signed wrapper used by DeactivateSession.
    /// </summary>
    [System.Web.Services.Protocols.SoapDocumentMethodAttribute("http://infralution.com/webservices/DeactivateAuthentication", RequestNamespace="http://infralution.com/webservices", ResponseNamespace="http://infralution.com/webservices", Use=System.Web.Services.Description.SoapBindingUse.Literal, ParameterStyle=System.Web.Services.Protocols.SoapParameterStyle.Wrapped)]
    public void DeactivateAuthentication(string productName, string sessionKey, [System.Xml.Serialization.XmlElementAttribute(DataType="base64Binary")] byte[] encryptedArgs, [System.Xml.Serialization.XmlElementAttribute(DataType="base64Binary")] byte[] signature) {
        this.Invoke("DeactivateAuthentication", new object[] {
                    productName,
                    sessionKey,
                    encryptedArgs,
                    signature});
    }
    
    /// <summary>
    /// Signed wrapper used by DeactivateLicense.
    /// </summary>
    [System.Web.Services.Protocols.SoapDocumentMethodAttribute("http://infralution.com/webservices/DeactivateLicenseKey", RequestNamespace="http://infralution.com/webservices", ResponseNamespace="http://infralution.com/webservices", Use=System.Web.Services.Description.SoapBindingUse.Literal, ParameterStyle=System.Web.Services.Protocols.SoapParameterStyle.Wrapped)]
    public void DeactivateLicenseKey(string productName, string sessionKey, [System.Xml.Serialization.XmlElementAttribute(DataType="base64Binary")] byte[] encryptedArgs, [System.Xml.Serialization.XmlElementAttribute(DataType="base64Binary")] byte[] signature) {
        this.Invoke("DeactivateLicenseKey", new object[] {
                    productName,
                    sessionKey,
                    encryptedArgs,
                    signature});
    }
    
    /// <summary>
    /// Signed wrapper used by ApplyAuthenticationData.
    /// </summary>
    [System.Web.Services.Protocols.SoapDocumentMethodAttribute("http://infralution.com/webservices/SetAuthenticationData", RequestNamespace="http://infralution.com/webservices", ResponseNamespace="http://infralution.com/webservices", Use=System.Web.Services.Description.SoapBindingUse.Literal, ParameterStyle=System.Web.Services.Protocols.SoapParameterStyle.Wrapped)]
    public void SetAuthenticationData(string productName, string sessionKey, [System.Xml.Serialization.XmlElementAttribute(DataType="base64Binary")] byte[] encryptedArgs, [System.Xml.Serialization.XmlElementAttribute(DataType="base64Binary")] byte[] signature) {
        this.Invoke("SetAuthenticationData", new object[] {
                    productName,
                    sessionKey,
                    encryptedArgs,
                    signature});
    }
    
    /// <summary>
    /// Signed wrapper used by RemoveAuthentication.
    /// </summary>
    [System.Web.Services.Protocols.SoapDocumentMethodAttribute("http://infralution.com/webservices/DeleteAuthentication", RequestNamespace="http://infralution.com/webservices", ResponseNamespace="http://infralution.com/webservices", Use=System.Web.Services.Description.SoapBindingUse.Literal, ParameterStyle=System.Web.Services.Protocols.SoapParameterStyle.Wrapped)]
    public void DeleteAuthentication(string productName, string sessionKey, [System.Xml.Serialization.XmlElementAttribute(DataType="base64Binary")] byte[] encryptedArgs, [System.Xml.Serialization.XmlElementAttribute(DataType="base64Binary")] byte[] signature) {
        this.Invoke("DeleteAuthentication", new object[] {
                    productName,
                    sessionKey,
                    encryptedArgs,
                    signature});
    }
    
    /// <summary>
    /// Signed wrapper used by RemoveLicense.
    /// </summary>
    [System.Web.Services.Protocols.SoapDocumentMethodAttribute("http://infralution.com/webservices/DeleteLicenseKey", RequestNamespace="http://infralution.com/webservices", ResponseNamespace="http://infralution.com/webservices", Use=System.Web.Services.Description.SoapBindingUse.Literal, ParameterStyle=System.Web.Services.Protocols.SoapParameterStyle.Wrapped)]
    public void DeleteLicenseKey(string productName, string sessionKey, [System.Xml.Serialization.XmlElementAttribute(DataType="base64Binary")] byte[] encryptedArgs, [System.Xml.Serialization.XmlElementAttribute(DataType="base64Binary")] byte[] signature) {
        this.Invoke("DeleteLicenseKey", new object[] {
                    productName,
                    sessionKey,
                    encryptedArgs,
                    signature});
    }
    
    /// <summary>
    /// This operation and the three after it take no productName parameter; their messages carry
    /// only the session key, the data and, where present, the signature.
    /// </summary>
    [System.Web.Services.Protocols.SoapDocumentMethodAttribute("http://infralution.com/webservices/GetAuthenticationRecords", RequestNamespace="http://infralution.com/webservices", ResponseNamespace="http://infralution.com/webservices", Use=System.Web.Services.Description.SoapBindingUse.Literal, ParameterStyle=System.Web.Services.Protocols.SoapParameterStyle.Wrapped)]
    [return: System.Xml.Serialization.XmlElementAttribute(DataType="base64Binary")]
    public byte[] GetAuthenticationRecords(string sessionKey, [System.Xml.Serialization.XmlElementAttribute(DataType="base64Binary")] byte[] encryptedArgs, [System.Xml.Serialization.XmlElementAttribute(DataType="base64Binary")] byte[] signature) {
        object[] results = this.Invoke("GetAuthenticationRecords", new object[] {
                    sessionKey,
                    encryptedArgs,
                    signature});
        // The bytes returned here are what FetchAuthenticationRecords wraps in a decrypting
        // stream.
        return ((byte[])(results[0]));
    }
    
    /// <summary>
    /// Receives the data and signature prepared by SendAuthenticationRecords.
    /// </summary>
    [System.Web.Services.Protocols.SoapDocumentMethodAttribute("http://infralution.com/webservices/UploadAuthenticationRecords", RequestNamespace="http://infralution.com/webservices", ResponseNamespace="http://infralution.com/webservices", Use=System.Web.Services.Description.SoapBindingUse.Literal, ParameterStyle=System.Web.Services.Protocols.SoapParameterStyle.Wrapped)]
    public void UploadAuthenticationRecords(string sessionKey, [System.Xml.Serialization.XmlElementAttribute(DataType="base64Binary")] byte[] encryptedData, [System.Xml.Serialization.XmlElementAttribute(DataType="base64Binary")] byte[] signature) {
        this.Invoke("UploadAuthenticationRecords", new object[] {
                    sessionKey,
                    encryptedData,
                    signature});
    }
    
    /// <summary>
    /// The only operation here that takes and returns a plain string, with no session key,
    /// encrypted data or signature.
    /// </summary>
    [System.Web.Services.Protocols.SoapDocumentMethodAttribute("http://infralution.com/webservices/ExchangeConfigurationKeys", RequestNamespace="http://infralution.com/webservices", ResponseNamespace="http://infralution.com/webservices", Use=System.Web.Services.Description.SoapBindingUse.Literal, ParameterStyle=System.Web.Services.Protocols.SoapParameterStyle.Wrapped)]
    public string ExchangeConfigurationKeys(string licenseTrackerKey) {
        object[] results = this.Invoke("ExchangeConfigurationKeys", new object[] {
                    licenseTrackerKey});
        return ((string)(results[0]));
    }
    
    /// <summary>
    /// Receives the session key, data and signature prepared by SendConfiguration.
    /// </summary>
    [System.Web.Services.Protocols.SoapDocumentMethodAttribute("http://infralution.com/webservices/Configure", RequestNamespace="http://infralution.com/webservices", ResponseNamespace="http://infralution.com/webservices", Use=System.Web.Services.Description.SoapBindingUse.Literal, ParameterStyle=System.Web.Services.Protocols.SoapParameterStyle.Wrapped)]
    public void Configure(string sessionKey, [System.Xml.Serialization.XmlElementAttribute(DataType="base64Binary")] byte[] encryptedData, [System.Xml.Serialization.XmlElementAttribute(DataType="base64Binary")] byte[] signature) {
        this.Invoke("Configure", new object[] {
                    sessionKey,
                    encryptedData,
                    signature});
    }
}

#pragma warning restore 1591
