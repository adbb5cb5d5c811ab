<?xml version="1.0" encoding="UTF-8"?>
<!-- The record application criteria report: each applicant of an intake and their answers to the criteria. -->
<xsl:stylesheet version="1.0" xmlns:xsl="http://www.w3.org/1999/XSL/Transform">
  <xsl:output method="html" indent="yes"/>
  <xsl:template match="/report">
    <html>
      <head><title>Record Application Criteria</title><link rel="stylesheet" type="text/css" href="AdmissionsStyleSheet.css"/></head>
      <body>
        <h1>Record Application Criteria</h1>
        <p><xsl:value-of select="Header/CurrentCriteria"/> - <xsl:value-of select="Header/IntakeGroup"/></p>
        <p>Sorted by <xsl:value-of select="Header/SortBy"/> (<xsl:value-of select="Header/OrderBy"/>)</p>
        <table>
          <tr>
            <th>Name</th><th>Late</th><th>Date of birth</th><th>Gender</th>
            <xsl:for-each select="Header/ColumnHeaders/ColumnHeader"><th><xsl:value-of select="ColumnHeaderName"/></th></xsl:for-each>
          </tr>
          <xsl:for-each select="Header/Applicants/Applicant">
            <tr>
              <td><xsl:value-of select="Name"/></td>
              <td><xsl:value-of select="LateString"/></td>
              <td><xsl:value-of select="DOB"/></td>
              <td><xsl:value-of select="Gender"/></td>
              <xsl:for-each select="CriterionDetails/Criterion"><td><xsl:value-of select="CriterionValue"/></td></xsl:for-each>
            </tr>
          </xsl:for-each>
        </table>
      </body>
    </html>
  </xsl:template>
</xsl:stylesheet>
