<?xml version="1.0" encoding="UTF-8"?>
<!-- HTML report of an audit run (AuditsXmlResult): a table with a row per audit message. -->
<xsl:stylesheet version="1.0" xmlns:xsl="http://www.w3.org/1999/XSL/Transform">
  <xsl:output method="html" indent="yes"/>

  <xsl:template match="/root">
    <html>
      <head>
        <title><xsl:value-of select="header/@title"/></title>
      </head>
      <body>
        <h1><xsl:value-of select="header/@title"/></h1>
        <table border="1">
          <tr>
            <th><xsl:value-of select="header/abbr/@name"/></th>
            <th><xsl:value-of select="header/severity/@name"/></th>
            <th><xsl:value-of select="header/text/@name"/></th>
            <th><xsl:value-of select="header/resource/@name"/></th>
            <th><xsl:value-of select="header/file/@name"/></th>
            <th><xsl:value-of select="header/line/@name"/></th>
          </tr>
          <xsl:apply-templates select="audit"/>
        </table>
      </body>
    </html>
  </xsl:template>

  <!-- One row per audit; its submessages follow as rows of their own. -->
  <xsl:template match="audit">
    <tr>
      <td><xsl:value-of select="@audit-id"/></td>
      <td><xsl:value-of select="/root/severity/*[local-name() = concat('id', current()/@severity)]/@name"/></td>
      <td><xsl:value-of select="@message"/></td>
      <td><xsl:value-of select="@resource"/></td>
      <td><xsl:value-of select="@url"/></td>
      <td><xsl:value-of select="@line"/></td>
    </tr>
    <xsl:apply-templates select="audit"/>
  </xsl:template>
</xsl:stylesheet>
