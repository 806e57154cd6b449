# Installs Chocolatey with its published install script, unless it is already installed.
if (Get-Command choco -ErrorAction SilentlyContinue) {
    Write-Information 'Chocolatey is already installed.'
    return
}

Write-Information 'Installing Chocolatey'
[System.Net.ServicePointManager]::SecurityProtocol = [System.Net.ServicePointManager]::SecurityProtocol -bor 3072
Invoke-Expression ((New-Object System.Net.WebClient).DownloadString('https://community.chocolatey.org/install.ps1'))
Write-Information 'Chocolatey installed.'
