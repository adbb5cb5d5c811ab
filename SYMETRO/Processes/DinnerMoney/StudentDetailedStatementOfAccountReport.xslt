<?xml version="1.0" encoding="utf-8"?>
<!-- The default layout of the Student Detailed Statement of Account report. -->
<xsl:stylesheet version="1.0" xmlns:xsl="http://www.w3.org/1999/XSL/Transform">
  <xsl:import href="Report.xslt" />
  <xsl:template match="/">
    <html>
      <head>
        <title>Student Detailed Statement of Account</title>
        <style type="text/css"></style>
      </head>
      <body>
        <h1>Student Detailed Statement of Account</h1>
        <xsl:apply-templates select="*/*" />
      </body>
    </html>
  </xsl:template>
</xsl:stylesheet>
