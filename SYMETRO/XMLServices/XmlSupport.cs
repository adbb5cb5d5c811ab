/*
 * Serializes an object's attribute-typed properties into XML through reflection, either as XML
 * attributes or as child elements of one enclosing element. Each property whose declared type
 * derives from AbstractAttribute is read and converted by XmlDatabaseParameter, which dispatches
 * on the concrete attribute type, and properties converting to null are skipped. With its flag
 * set, the four-argument ElementEntityWriter recurses through EntityAttribute values, nesting each
 * referenced entity under an element named after the property.
 */
using System;
using System.Xml;
using System.Xml.Xsl;
using System.Reflection;

using SYMETRO.Entities;

namespace SYMETRO.XMLServices{
   public class XmlSupport{
      /// <summary>
      /// Returns the database XML parameter text of a known attribute type, or null for any other object.
      /// </summary>
      public static string XmlDatabaseParameter(object attribute){
         // Stays null when the object matches none of the listed types, including a null argument,
         // which tells callers to write nothing.
         string retValue = null;

            if ( attribute is BoolAttribute) {
               retValue = ((BoolAttribute)attribute).ToDatabaseXMLParameter((IProtectedValueDecoder)null);
            }else if( attribute is StringAttribute) {
               retValue = ((StringAttribute)attribute).ToDatabaseXMLParameter((IProtectedValueDecoder)null);
            }else if( attribute is IntegerAttribute) {
               retValue = ((IntegerAttribute)attribute).ToDatabaseXMLParameter((IProtectedValueDecoder)null);
            }else if( attribute is DoubleAttribute) {
               retValue = ((DoubleAttribute)attribute).ToDatabaseXMLParameter((IProtectedValueDecoder)null);
            }else if( attribute is DateAttribute) {
               retValue = ((DateAttribute)attribute).ToDatabaseXMLParameter((IProtectedValueDecoder)null);
            }else if( attribute is DateTimeAttribute) {
               retValue = ((DateTimeAttribute)attribute).ToDatabaseXMLParameter((IProtectedValueDecoder)null);
            }else if( attribute is EntityAttribute) {
               retValue = ((EntityAttribute)attribute).ToDatabaseXMLParameter((IProtectedValueDecoder)null);
            }else if ( attribute is TimeAttribute) {
               retValue = ((TimeAttribute)attribute).ToDatabaseXMLParameter((IProtectedValueDecoder)null);
            }
            return retValue;
      }

      /// <summary>
      /// Writes the attribute properties of an object as XML attributes of an element named after its type.
      /// </summary>
      public static void AttributeEntityWriter(System.Xml.XmlTextWriter xmlWriter, object obj){
         // The element takes the runtime type's short name without namespace; a null obj throws
         // here.
         AttributeEntityWriter(xmlWriter, obj.GetType().Name, obj);
      }

      /// <summary>
      /// Writes the attribute properties of an object as XML attributes of the enclosing element.
      /// </summary>
      /// <param name="strEnclosingTag">tag for the XML part to be written:e.g. "Incident_Content"</param>
      public static void AttributeEntityWriter(System.Xml.XmlTextWriter xmlWriter, string strEnclosingTag, object obj){
         // XML attributes can only follow a start tag directly, so only attribute writes occur
         // between start and end.
         xmlWriter.WriteStartElement(strEnclosingTag);
         Type attributeType = typeof(AbstractAttribute);
         foreach(PropertyInfo property in obj.GetType().GetProperties()){
            if (property.PropertyType.IsSubclassOf(attributeType)){
               SetXmlContent(xmlWriter, property, obj);
            }
         }
         xmlWriter.WriteEndElement();
      }



      /// <summary>
      /// Each converted value becomes a child element; an EntityAttribute property is written only
      /// as its parameter text, never expanded.
      /// </summary>
      public static void ElementEntityWriter(System.Xml.XmlTextWriter xmlWriter, string strEnclosingTag, object obj){
         xmlWriter.WriteStartElement(strEnclosingTag);
         Type attributeType = typeof(AbstractAttribute);
         foreach(PropertyInfo property in obj.GetType().GetProperties()){
            if (property.PropertyType.IsSubclassOf(attributeType)){
               SetXmlContentAsElement(xmlWriter, property, obj);
            }
         }
         xmlWriter.WriteEndElement();
      }


      /// <summary>
      /// An EntityAttribute without a value writes nothing at all, not even an empty element. With
      /// the flag set and obj an EntityAttribute, the referenced value's properties are written
      /// instead of the wrapper's own.
      /// </summary>
      public static void ElementEntityWriter(System.Xml.XmlTextWriter xmlWriter, string strEnclosingTag, object obj, bool writecompleteXMLForEntityAttribute){
         System.Reflection.PropertyInfo[] propertyCollection = new PropertyInfo[0];
         EntityAttribute attributeEntity = obj as EntityAttribute;
         if (attributeEntity != null  &&  attributeEntity.Value == null)
            return;

         xmlWriter.WriteStartElement(strEnclosingTag);

         if ((attributeEntity != null) && (attributeEntity.Value != null) && (writecompleteXMLForEntityAttribute != false))
         {
            propertyCollection = attributeEntity.Value.GetType().GetProperties();
         } 
         else
         {
            propertyCollection = obj.GetType().GetProperties();
         }
         Type attributeType = typeof(AbstractAttribute);
         foreach(PropertyInfo property in propertyCollection)
         {
            // These properties belong to Value's type, so they must be read from Value, not from
            // the wrapper obj.
            if (obj is EntityAttribute  &&  property.PropertyType.IsSubclassOf(attributeType)  &&  writecompleteXMLForEntityAttribute != false)
            {
               SetXmlContentAsElement(xmlWriter, property, ((EntityAttribute)obj).Value, writecompleteXMLForEntityAttribute, strEnclosingTag);
            } 
            else
            {
               if (property.PropertyType.IsSubclassOf(attributeType)){ 
                  SetXmlContentAsElement(xmlWriter, property, obj, writecompleteXMLForEntityAttribute, strEnclosingTag);
               }
            }
         }
         xmlWriter.WriteEndElement();
      }

      /// <summary>
      /// With the flag set, an EntityAttribute property recurses into ElementEntityWriter under an
      /// element named after the property, so nesting depth follows the entity references.
      /// </summary>
      private static void SetXmlContentAsElement(System.Xml.XmlTextWriter xmlWriter, System.Reflection.PropertyInfo property, object source, bool writecompleteXMLForEntityAttribute, string strEnclosingTag)
      {
         object xmlContent = property.GetValue(source, null);

         if (xmlContent is EntityAttribute)
         {
            if (writecompleteXMLForEntityAttribute)
            {
               ElementEntityWriter(xmlWriter, property.Name, xmlContent, writecompleteXMLForEntityAttribute);
               return;
            }
         }
         // An EntityAttribute with the flag clear falls through to here and is written as its
         // parameter text; a null result writes no element.
         string s = XmlDatabaseParameter(xmlContent);
         if (s != null)
            xmlWriter.WriteElementString(property.Name, s);
      }


      /// <summary>
      /// Only valid while the writer is still inside a start tag, as in AttributeEntityWriter.
      /// </summary>
      private static void SetXmlContent(XmlTextWriter xmlWriter, PropertyInfo property, object source)
      {
         object xmlContent = property.GetValue(source, null);
         string s = XmlDatabaseParameter(xmlContent);
         if (s != null)
            xmlWriter.WriteAttributeString(property.Name, s);
      }


      private static void SetXmlContentAsElement(XmlTextWriter xmlWriter, PropertyInfo property, object source)
      {
         object xmlContent = property.GetValue(source, null);
         string s = XmlDatabaseParameter(xmlContent);
         if ( s != null)
            xmlWriter.WriteElementString(property.Name, s);
      }
   }
}
