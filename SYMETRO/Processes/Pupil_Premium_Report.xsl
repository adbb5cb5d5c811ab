<?xml version="1.0" encoding="utf-8"?>
<!--
  The pupil premium report: the pupil premium records of the pupils chosen on the maintenance
  screen, as an HTML page. Input: the maintenance search written as XML (NewDataSet, an element of
  the search's table a record) with the chosen pupils added (SelectedPupils/Pupil: PersonId, Year of the financial
  year's start, Type of premium). Parameters: reportDate and userName.
-->
<xsl:stylesheet version="1.0" xmlns:xsl="http://www.w3.org/1999/XSL/Transform">
  <xsl:output method="html" encoding="utf-8" indent="yes"/>
  <xsl:param name="reportDate"/>
  <xsl:param name="userName"/>

  <xsl:template match="/NewDataSet">
    <html>
      <head>
        <title>Pupil Premium Report</title>
      </head>
      <body>
        <h1>Pupil Premium Report</h1>
        <p>Report date: <xsl:value-of select="$reportDate"/> - Produced by: <xsl:value-of select="$userName"/></p>
        <table border="1" cellpadding="3" cellspacing="0">
          <tr>
            <th>Surname</th>
            <th>Forename</th>
            <th>UPN</th>
            <th>NC Year</th>
            <th>Premium Type</th>
            <th>FTE</th>
            <th>Amount</th>
            <th>Financial Year Start</th>
            <th>Financial Year End</th>
          </tr>
          <xsl:for-each select="SelectedPupils/Pupil">
            <xsl:variable name="person" select="PersonId"/>
            <xsl:variable name="year" select="Year"/>
            <xsl:variable name="type" select="Type"/>
            <xsl:for-each select="/NewDataSet/*[person_id = $person and substring(fy_start_date, 1, 4) = $year and premium_type = $type]">
              <tr>
                <td><xsl:value-of select="surname"/></td>
                <td><xsl:value-of select="forename"/></td>
                <td><xsl:value-of select="upn"/></td>
                <td><xsl:value-of select="nc_year"/></td>
                <td><xsl:value-of select="premium_type"/></td>
                <td><xsl:value-of select="fte"/></td>
                <td><xsl:value-of select="cash_amount"/></td>
                <td><xsl:value-of select="substring(fy_start_date, 1, 10)"/></td>
                <td><xsl:value-of select="substring(fy_end_date, 1, 10)"/></td>
              </tr>
            </xsl:for-each>
          </xsl:for-each>
        </table>
      </body>
    </html>
  </xsl:template>
</xsl:stylesheet>
