<?xml version="1.0" encoding="UTF-8"?>
<!-- The enquiry report: the enquiry, its enquirer and its prospective pupils. -->
<xsl:stylesheet version="1.0" xmlns:xsl="http://www.w3.org/1999/XSL/Transform">
  <xsl:output method="html" indent="yes"/>
  <xsl:key name="reason" match="Lookups/WhyThisSchoolLookup/WhyThisSchoolLookupItem" use="@IDAttribute"/>
  <xsl:template match="/report">
    <html>
      <head><title>Enquiry</title><link rel="stylesheet" type="text/css" href="AdmissionsStyleSheet.css"/></head>
      <body>
        <xsl:for-each select="Enquiry">
          <h1>Enquiry <xsl:value-of select="@reference"/></h1>
          <table>
            <tr><th>Date</th><td><xsl:value-of select="@enquiry_date"/></td></tr>
            <tr><th>Enquirer</th><td><xsl:value-of select="@enquirer_forename"/><xsl:text> </xsl:text><xsl:value-of select="@enquirer_surname"/></td></tr>
            <tr><th>Why this school</th><td><xsl:value-of select="key('reason', @why_this_school_id)/@DescriptionAttribute"/></td></tr>
            <tr><th>Notes</th><td><xsl:value-of select="@notes"/></td></tr>
          </table>
          <h2>Prospective pupils</h2>
          <table>
            <tr><th>Forename</th><th>Surname</th><th>Date of birth</th><th>Year group</th><th>Year of entry</th></tr>
            <xsl:for-each select="ProspectivePupil">
              <tr><td><xsl:value-of select="@Forename"/></td><td><xsl:value-of select="@Surname"/></td><td><xsl:value-of select="@DateOfBirth"/></td><td><xsl:value-of select="@YearGroup"/></td><td><xsl:value-of select="@AdmissionYear"/></td></tr>
            </xsl:for-each>
          </table>
        </xsl:for-each>
      </body>
    </html>
  </xsl:template>
</xsl:stylesheet>
