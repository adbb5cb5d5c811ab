<?xml version="1.0" encoding="UTF-8"?>
<!-- The communication report: a communication of the log with who it was with and what it was about. -->
<xsl:stylesheet version="1.0" xmlns:xsl="http://www.w3.org/1999/XSL/Transform">
  <xsl:output method="html" indent="yes"/>
  <xsl:key name="type" match="Lookups/Types/Type" use="@IDAttribute"/>
  <xsl:key name="direction" match="Lookups/Directions/Direction" use="@IDAttribute"/>
  <xsl:template match="/report">
    <html>
      <head><title>Communication</title><link rel="stylesheet" type="text/css" href="AdmissionsStyleSheet.css"/></head>
      <body>
        <xsl:for-each select="Communication">
          <h1>Communication</h1>
          <table>
            <tr><th>Date</th><td><xsl:value-of select="@communication_date"/><xsl:text> </xsl:text><xsl:value-of select="@communication_time"/></td></tr>
            <tr><th>Type</th><td><xsl:value-of select="key('type', @type_id)/@DescriptionAttribute"/></td></tr>
            <tr><th>Direction</th><td><xsl:value-of select="key('direction', @direction_id)/@DescriptionAttribute"/></td></tr>
            <tr><th>With</th><td><xsl:value-of select="Communicatee/@ForenameAttribute"/><xsl:text> </xsl:text><xsl:value-of select="Communicatee/@SurnameAttribute"/></td></tr>
            <tr><th>By</th><td><xsl:value-of select="Communicator/@ForenameAttribute"/><xsl:text> </xsl:text><xsl:value-of select="Communicator/@SurnameAttribute"/></td></tr>
            <tr><th>About</th><td><xsl:for-each select="About/Person"><xsl:value-of select="@ForenameAttribute"/><xsl:text> </xsl:text><xsl:value-of select="@SurnameAttribute"/><br/></xsl:for-each></td></tr>
            <tr><th>Follow-up</th><td><xsl:value-of select="@followup_date"/></td></tr>
            <tr><th>Notes</th><td><xsl:value-of select="@notes"/></td></tr>
          </table>
        </xsl:for-each>
      </body>
    </html>
  </xsl:template>
</xsl:stylesheet>
