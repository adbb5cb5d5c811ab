<?xml version="1.0" encoding="UTF-8"?>
<!-- The admit applicants report: the intake's numbers and each application with its status. -->
<xsl:stylesheet version="1.0" xmlns:xsl="http://www.w3.org/1999/XSL/Transform">
  <xsl:output method="html" indent="yes"/>
  <xsl:key name="status" match="status/item" use="@IDAttribute"/>
  <xsl:template match="/report">
    <html>
      <head><title>Admit Applicants</title><link rel="stylesheet" type="text/css" href="AdmissionsStyleSheet.css"/></head>
      <body>
        <h1>Admit Applicants - <xsl:value-of select="IntakeGroupSummary/@NameAttribute"/></h1>
        <p>Planned admission: <xsl:value-of select="IntakeGroupSummary/@PlannedAdmissionAttribute"/>; admitted: <xsl:value-of select="IntakeGroupSummary/@AdmittedAttribute"/></p>
        <table>
          <tr><th>Surname</th><th>Forename</th><th>Date of birth</th><th>Status</th></tr>
          <xsl:for-each select="ApplicationStatusChangeCollection/ApplicationStatusChange">
            <tr>
              <td><xsl:value-of select="@SurnameAttribute"/></td><td><xsl:value-of select="@ForenameAttribute"/></td><td><xsl:value-of select="@DateOfBirthAttribute"/></td>
              <td><xsl:value-of select="key('status', @ApplicationStatusAttribute)/@DescriptionAttribute"/></td>
            </tr>
          </xsl:for-each>
        </table>
      </body>
    </html>
  </xsl:template>
</xsl:stylesheet>
