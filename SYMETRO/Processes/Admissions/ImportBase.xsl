<?xml version="1.0" encoding="UTF-8"?>
<!-- The report of the problems found importing a transfer file. -->
<xsl:stylesheet version="1.0" xmlns:xsl="http://www.w3.org/1999/XSL/Transform">
  <xsl:output method="html" indent="yes"/>
  <xsl:template match="/report">
    <html>
      <head><title>Import</title><link rel="stylesheet" type="text/css" href="AdmissionsStyleSheet.css"/></head>
      <body>
        <h1>Import</h1>
        <table>
          <tr><th>Reference</th><th>Name</th><th>Item</th><th>Severity</th><th>Message</th></tr>
          <xsl:for-each select="ImportErrors/ImportError">
            <tr><td><xsl:value-of select="@Reference"/></td><td><xsl:value-of select="@Name"/></td><td><xsl:value-of select="@Item"/></td><td><xsl:value-of select="@Severity"/></td><td><xsl:value-of select="@Message"/></td></tr>
          </xsl:for-each>
        </table>
      </body>
    </html>
  </xsl:template>
</xsl:stylesheet>
