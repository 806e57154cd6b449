# Configures a first RavenDB install: an unsecured server on the local port the Toolbox uses.
$serverFolder = 'C:\RavenDB\Server'

Write-Information 'Configuring RavenDB'
New-Item -ItemType Directory -Force -Path $serverFolder | Out-Null
@{
    'ServerUrl' = 'http://localhost:58085'
    'Setup.Mode' = 'None'
    'Security.UnsecuredAccessAllowed' = 'Local'
    'License.Eula.Accepted' = $true
} | ConvertTo-Json | Set-Content -Path (Join-Path $serverFolder 'settings.json')

Write-Information 'RavenDB configured.'
