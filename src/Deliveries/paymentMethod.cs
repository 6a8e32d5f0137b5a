namespace AlsaTix.Deliveries {
    using System.Web.Services;
    using System.Web.Services.Protocols;
    using System;
    using System.Xml.Serialization;
    
    
    /// <remarks/>
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.Xml", "4.8.9032.0")]
    [System.SerializableAttribute()]
    [System.Xml.Serialization.XmlTypeAttribute(Namespace="http://tempuri.org/")]
    public enum paymentMethod {
        
        /// <remarks/>
        paymentMethod_0,
        
        /// <remarks/>
        paymentMethod_1,
        
        /// <remarks/>
        paymentMethod_2,
        
        /// <remarks/>
        paymentMethod_3,
        
        /// <remarks/>
        paymentMethod_4,
        
        /// <remarks/>
        paymentMethod_5,
        
        /// <remarks/>
        paymentMethod_6,
        
        /// <remarks/>
        paymentMethod_7,
        
        /// <remarks/>
        paymentMethod_8,
    }
}
