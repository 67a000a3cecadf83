<?xml version="1.0" encoding="UTF-8"?>
<!-- HTML report of a metrics run (MetricsXmlResult): a column per metric, a row per subject. -->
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
            <th><xsl:value-of select="header/@name"/></th>
            <xsl:for-each select="header/column">
              <th>
                <xsl:choose>
                  <xsl:when test="string(@name)"><xsl:value-of select="@name"/></xsl:when>
                  <xsl:otherwise><xsl:value-of select="@metric-id"/></xsl:otherwise>
                </xsl:choose>
              </th>
            </xsl:for-each>
          </tr>
          <xsl:for-each select="subject">
            <tr>
              <td><xsl:value-of select="@fullName"/></td>
              <xsl:for-each select="metric">
                <td><xsl:value-of select="@value"/></td>
              </xsl:for-each>
            </tr>
          </xsl:for-each>
        </table>
      </body>
    </html>
  </xsl:template>
</xsl:stylesheet>
