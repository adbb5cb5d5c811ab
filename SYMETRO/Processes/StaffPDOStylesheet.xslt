<?xml version="1.0" encoding="utf-8"?>
<!--
  Turns the staff personal-data output (its data set: a Header and one element a row of
  each section, child sections nested in their parents) into the staff personal-data XML file.
  The file holds the data as it is: every section and value is copied over, indented.
-->
<xsl:stylesheet version="1.0" xmlns:xsl="http://www.w3.org/1999/XSL/Transform">
  <xsl:output method="xml" encoding="utf-8" indent="yes"/>
  <xsl:strip-space elements="*"/>

  <xsl:template match="@*|node()">
    <xsl:copy>
      <xsl:apply-templates select="@*|node()"/>
    </xsl:copy>
  </xsl:template>
</xsl:stylesheet>
