# Installs or upgrades RavenDB with Chocolatey to the version given.
param([string]$specificVersion)

Write-Information "Installing RavenDB $specificVersion"
choco upgrade ravendb --version $specificVersion -y | ForEach-Object { Write-Information $_ }
if ($LASTEXITCODE -ne 0) {
    Write-Error "Chocolatey could not install RavenDB $specificVersion (exit code $LASTEXITCODE)."
    return
}

Write-Information "RavenDB $specificVersion installed."
