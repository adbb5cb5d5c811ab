using System;
using System.Xml;

namespace SYMETRO.Utilities.XmlValidator
{

   /// <summary>
   /// onErrorCreatedDelegate Delegate Callback format
   /// </summary>
   public delegate void onErrorCreatedDelegate(Error e, Rule sourceRule, string strAction);

   /// <summary>
   /// createErrorDelegate Delegate Callback format
   /// </summary>
   public delegate Error createErrorDelegate(Rule rule, XmlNode parentNode, XmlNode failedNode, string strMessage);

}
