<?xml version="1.0" encoding="utf-8"?>
<!-- The Bulk Address Validation report: the addresses of one list of a batch (BAVAddressDetail.GenerateXml) as an HTML table. -->
<xsl:stylesheet version="1.0" xmlns:xsl="http://www.w3.org/1999/XSL/Transform">
  <xsl:output method="html" encoding="utf-8"/>
  <xsl:template match="/report">
    <html>
      <head><title>Bulk Address Validation</title></head>
      <body>
        <h1>Bulk Address Validation</h1>
        <table border="1">
          <tr><th>Name</th><th>Address</th><th>Postcode</th><th>Address Type</th><th>Validated</th></tr>
          <xsl:for-each select="Addresses/Address">
            <tr>
              <td><xsl:value-of select="@Name"/></td>
              <td><xsl:value-of select="@Address"/></td>
              <td><xsl:value-of select="@Postcode"/></td>
              <td><xsl:value-of select="@AddressType"/></td>
              <td><xsl:if test="@Validated = 'T'">Yes</xsl:if></td>
            </tr>
          </xsl:for-each>
        </table>
      </body>
    </html>
  </xsl:template>
</xsl:stylesheet>
