<?xml version="1.0" encoding="utf-8"?>
<!-- Turns the off-host validation XML (COffhostValidationReport) into the HTML report. A host's result
     is worked out as the wizard does it: any failed volume or error note fails it, any other note or
     warning volume makes it a warning. -->
<xsl:stylesheet version="1.0" xmlns:xsl="http://www.w3.org/1999/XSL/Transform">
  <xsl:output method="html" encoding="utf-8" indent="yes"/>

  <xsl:template match="/COffhostValidationReport">
    <html>
      <head>
        <title><xsl:value-of select="ReportName"/></title>
        <style>
          body { font-family: Tahoma, Arial, sans-serif; font-size: 12px; }
          table { border-collapse: collapse; margin-bottom: 12px; }
          th, td { border: 1px solid #999; padding: 3px 8px; text-align: left; }
          th { background: #ddd; }
          .ESucceeded { background: #32cd32; } .EWarning { background: #ffd700; } .EFailed { background: red; }
        </style>
      </head>
      <body>
        <img src="header_logo.png" alt=""/>
        <h1><xsl:value-of select="ReportName"/></h1>
        <p><xsl:value-of select="CreateTime"/></p>
        <p>Offhost: <b><xsl:value-of select="Offhost/@Name"/></b></p>
        <table>
          <tr><th>Host</th><th>Result</th></tr>
          <xsl:for-each select="Hosts/Host">
            <xsl:variable name="result"><xsl:call-template name="hostResult"/></xsl:variable>
            <tr><td><a href="#host{position()}"><xsl:value-of select="@Name"/></a></td>
              <td class="{$result}"><xsl:call-template name="resultText"><xsl:with-param name="result" select="$result"/></xsl:call-template></td></tr>
          </xsl:for-each>
        </table>
        <xsl:for-each select="Hosts/Host">
          <h2 id="host{position()}">Host <xsl:value-of select="@Name"/></h2>
          <table>
            <tr><th>Volume</th><th>Result</th><th>Details</th></tr>
            <xsl:for-each select="Volumes/Volume">
              <tr><td><xsl:value-of select="@MountPoint"/></td>
                <td class="{@Result}"><xsl:call-template name="resultText"><xsl:with-param name="result" select="@Result"/></xsl:call-template></td>
                <td><xsl:value-of select="@Details"/></td></tr>
            </xsl:for-each>
            <xsl:if test="not(Volumes/Volume)"><tr><td colspan="3">No volumes</td></tr></xsl:if>
          </table>
          <xsl:if test="Notes/Note">
            <table>
              <tr><th>Note</th><th>Message</th></tr>
              <xsl:for-each select="Notes/Note">
                <tr><td class="{@Type}"><xsl:call-template name="resultText"><xsl:with-param name="result" select="@Type"/></xsl:call-template></td>
                  <td><xsl:value-of select="@Msg"/></td></tr>
              </xsl:for-each>
            </table>
          </xsl:if>
        </xsl:for-each>
      </body>
    </html>
  </xsl:template>

  <xsl:template name="hostResult">
    <xsl:choose>
      <xsl:when test="Volumes/Volume[@Result='EFailed'] or Notes/Note[@Type='EFailed']">EFailed</xsl:when>
      <xsl:when test="Volumes/Volume[@Result='EWarning'] or Notes/Note">EWarning</xsl:when>
      <xsl:otherwise>ESucceeded</xsl:otherwise>
    </xsl:choose>
  </xsl:template>

  <xsl:template name="resultText">
    <xsl:param name="result"/>
    <xsl:choose>
      <xsl:when test="$result='ESucceeded'">Success</xsl:when>
      <xsl:when test="$result='EWarning'">Warning</xsl:when>
      <xsl:when test="$result='EFailed'">Error</xsl:when>
      <xsl:otherwise>n/a</xsl:otherwise>
    </xsl:choose>
  </xsl:template>
</xsl:stylesheet>
